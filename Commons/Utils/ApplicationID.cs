namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The programs of the suite; screens shared by several of them change with the one running.
    /// </summary>
    public enum ApplicationID
    {
        COMMON,
        Main,
        Manager,
        MANAGER_DEPARTAMENTAL,
        Pos,
        iPOS,
        WebPos,
        Caja,
        Retail,
        SALES,
        SALES_DEPARTAMENTAL,
        MileLioSales,
        MileLio_Local,
        Presentation,
        Service,
        IServe,
        LoadingDock,
        StockTrack,
        Valijas,
        MOVIL_MASTER,
        MOVIL_STOCKS,
        APPLICATION_BO,
        IPCONTABLE,
        SIGES
    }
}
