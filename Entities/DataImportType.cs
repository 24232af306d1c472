/*
 * The kinds of data import a DataImportFormat is for.
 */
namespace MileLio.Entities
{
    public enum DataImportType
    {
        Remito,
        REMITOS,
        ChequesEmitidos,
        SKUEmpresaTransitoria
    }
}
