/*
 * Sample serial-number data for products. A single, lazily created instance fills a fixed in-stock
 * list of product id and serial pairs, and the methods either look serials up in that list or
 * generate random 15-character ones.
 */
namespace MileLio.Commons.UI.Util
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DummyData
    {
        private static DummyData instance = null;
        private static Random random = new Random();
        public static List<Tuple<long, string>> SeriesEnStock;
        public static List<Tuple<long, string>> SeriesVendidas;

        private DummyData()
        {
            LoadSeriesEnStock();
        }

        /// <summary>
        /// Creates the instance, and with it SeriesEnStock, on the first call; later calls return
        /// the same object.
        /// </summary>
        public static DummyData GetInstance()
        {
            if (instance == null)
                instance = new DummyData();

            return instance;
        }

        private void LoadSeriesEnStock()
        {
            SeriesEnStock = new List<Tuple<long, string>>()
            {
                new Tuple<long, string>(78305, "2SNPXG9Z4GSFJAQ"),
                new Tuple<long, string>(78305, "LL9X8ANTS89V46L"),
                new Tuple<long, string>(78305, "AAJ6M3G3U774PKD"),
                new Tuple<long, string>(78305, "89DXFRMQQBD7VN2"),
                new Tuple<long, string>(78305, "5M9WZYF7PWAQPQD"),
                new Tuple<long, string>(88304, "QD3HVY8LLVDAEL9"),
                new Tuple<long, string>(88304, "7GPMZ55KFQG6D5X"),
                new Tuple<long, string>(88304, "RS2D45ANU7ZHLRD"),
            };
        }

        public static string RandomString(int length)
        {
            // Each of the length characters is drawn on its own from the 36 uppercase letters and
            // digits, using the shared Random; a length of 0 gives an empty string.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
        }

       
        public bool IsSerieLoteEnStock(long IdProducto, string Serie)
        {
            if (SeriesEnStock == null || SeriesEnStock.Count == 0)
                return false;

            var item = new Tuple<long, string>(IdProducto, Serie);
            // Tuple equality compares both items. For example, (88304, "RS2D45ANU7ZHLRD") is
            // found, but the same serial paired with 78305 is not.
            return SeriesEnStock.Contains(item);
        }

        public List<string> GetSeriesVendidas(long pIdProducto, int CantSeries)
        {
            // A negative count becomes positive, so -3 yields three random serials; int.MinValue
            // makes Math.Abs throw.
            CantSeries = Math.Abs(CantSeries);
            var series = new List<string>();

            for(int i = 0; i < CantSeries; i++)
            {
                series.Add(RandomString(15).ToUpper());
            }

            return series;
        }

        /// <summary>
        /// Obtiene las series disponibles de inicio a fin con un limite
        /// </summary>
        /// <param name="pIdProducto"></param>
        /// <param name="CantSeries">la cantidad de series, por defecto 5</param>
        /// <returns></returns>
        public List<string> GetSeriesDisponibles(long pIdProducto, int CantSeries = 5)
        {
            CantSeries = Math.Abs(CantSeries);

            // Stock serials are returned whenever the product has any, whatever CantSeries is:
            // 78305 returns its five serials even with CantSeries 2. Only a product with none gets
            // CantSeries random serials.
            var inSerie = SeriesEnStock.Where(x => x.Item1 == pIdProducto).Select(x => x.Item2).ToList();
            if(inSerie == null || inSerie.Count == 0)
            {
                inSerie = new List<string>();
                for (int i = 0; i < CantSeries; i++)
                {
                    inSerie.Add(RandomString(15).ToUpper());
                }
            }

            return inSerie;
        }
    }

}
