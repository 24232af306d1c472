namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The customer's standing before VAT.
    /// </summary>
    public enum CondicionIVA
    {
        Inscripto,
        RespInscripto
    }
}
