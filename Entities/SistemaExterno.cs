namespace MileLio.Entities
{
    /// <summary>An outside system (a social network) where customers have accounts (CuentaCliente).</summary>
    public class SistemaExterno : STEntity
    {
    }
}
