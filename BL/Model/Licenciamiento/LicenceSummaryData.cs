namespace MileLio.Common.BL.Model.Licenciamiento
{
    /// <summary>The licences a company bought and has assigned, per product.</summary>
    public class LicenceSummaryData
    {
        public int TotalManagerCount { get; set; }
        public int AssignedManagerCount { get; set; }
        public int TotalSalesServerCount { get; set; }
        public int AssignedSalesServerCount { get; set; }
        public int TotalSalesSecundarioCount { get; set; }
        public int AssignedSalesSecundarioCount { get; set; }
    }
}
