/*
 * Shows the articles of a web order in a list, pairing each invoice line with its SKU image. The
 * constructor loads the order's invoice and web lines through the facade and fetches images for
 * the web lines' SKUs. It fills in the image URLs, then passes the invoice lines and images to
 * GenerateOrdenWebPickupLines, whose result becomes the list's source.
 */
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>This is the MileLioPopup view for OMS Orders</summary>
	public partial class OrderArticlesPopup : MileLio.Commons.UI.BaseWindows.CasoUso
	{
        public OrderArticlesPopup() 
        {
            InitializeComponent();
        }

        public OrderArticlesPopup(IIPointApp app, EntityID<OrdenWeb> idordenWeb) : base(app)
		{
			InitializeComponent();
            var dbFac = this.Facade.GetFacturaFromWebOrder(idordenWeb);
            var webLines = this.Facade.GetOrdenWebLineas(idordenWeb);
            var dbSkusImages = this.Facade.GetImagenesSKUForWebOrderEditing(webLines.Select(x => x.SKUEmpresa.ID).ToList());
            // A null result becomes an empty dictionary, so the Count check and the later key
            // lookups need no null handling.
            if (dbSkusImages == null)
            {
                dbSkusImages = new Dictionary<long, Imagen>();
            }

            if(dbFac == null)
			{
                throw new Exception("Factura no puede ser NULL");
            }

            if(dbSkusImages.Count > 0)
			{
                // The URLs for all images come back from one call and are then written onto each
                // Imagen by its IDImagen.
                var Imgurls = Facade.GetURLImages(dbSkusImages.Values.Select(x => new EntityID<Imagen>(x.IDImagen)).ToList());
                dbSkusImages.Values.ToList().ForEach(x => x.ImageURL = Imgurls.GetValue(x.IDImagen));
            }

            var lineasConImagenes = OrdenWebPickupLinea.GenerateOrdenWebPickupLines(dbFac.Lineas, dbSkusImages);

            ListViewProducts.ItemsSource = lineasConImagenes;
            ListViewProducts.Items.Refresh();
		}
    }

    public class OrdenWebPickupLinea
    {
        public FacturaSelectionData.FacturaLineaSelectionData Linea { get; set; }
        public Imagen Imagen {get;set;}

        public static List<OrdenWebPickupLinea> GenerateOrdenWebPickupLines(List<FacturaSelectionData.FacturaLineaSelectionData> fLines, Dictionary<long,Imagen> images)
		{
            // The output keeps the invoice lines' order, one entry per line; a line whose SKU id
            // is not a key in images gets a null Imagen.
            return fLines.Select(x => new OrdenWebPickupLinea { 
                Linea = x, 
                Imagen = images.ContainsKey(x.IDSKUEmpresa.Value) ? images[x.IDSKUEmpresa.Value] : null 
            }).ToList();
		}
    }
}
