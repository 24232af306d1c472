/*
 * Data for one package of a document: its series and number, package number and total, and its
 * origin and destination.
 */
namespace MileLio.Entities
{
    public class BultoData
    {
        public string Serie { get; set; }
        public long Numero { get; set; }
        public string TipoDocumento { get; set; }
        public long IdRemito { get; set; }
        public int NumeroBulto { get; set; }
        public int Total { get; set; }
        public string Origen { get; set; }
        public string Destino { get; set; }
    }
}
