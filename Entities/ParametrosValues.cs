namespace MileLio.Entities
{
    /// <summary>
    /// The codes of the values (ParametroValor.Codigo) that a parameter may take.
    /// </summary>
    public static class ParametrosValues
    {
        public const string BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL = "BUSQUEDA_PROD_INCL_STOCK_EMPRESA_NO_SEL";
    }
}
