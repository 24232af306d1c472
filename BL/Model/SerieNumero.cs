namespace MileLio.Common.BL.Model
{
    /// <summary>The series and number of a document.</summary>
    public class SerieNumero
    {
        public string Serie { get; set; }

        public long Numero { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Serie) ? Numero.ToString() : Serie + "-" + Numero;
        }
    }
}
