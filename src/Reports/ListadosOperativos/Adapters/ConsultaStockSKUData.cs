namespace MileLio.Reports.ListadosOperativos.Adapters
{
    /// <summary>One SKU of the printed stock query, with its units in the warehouse.</summary>
    public class ConsultaStockSKUData
    {
        public long ProductoID { get; set; }

        public string Producto { get; set; }

        public string ProductoNombre { get; set; }

        public long SKUEmpresaID { get; set; }

        public string SKUNombre { get; set; }

        public string CodigoBarras { get; set; }

        public double Stock { get; set; }

        public decimal PrecioIVaInc { get; set; }
    }
}
