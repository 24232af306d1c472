namespace MileLio.Reports.Documentos
{
    /// <summary>A report of a document printed in copies: which copy it is and how many lines fit a page.</summary>
    public interface IDocumentoReport
    {
        int ParamNroVia { get; set; }

        string ParamTextoVia { get; set; }

        int ParamMaxLineasPorPagina { get; set; }
    }
}
