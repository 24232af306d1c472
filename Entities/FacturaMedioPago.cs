namespace MileLio.Entities
{
    /// <summary>
    /// Declares no members beyond those it inherits.
    /// </summary>
    public class FacturaMedioPago : STEntity
    {
    }
}
