namespace MileLio.Entities
{
    /// <summary>A SKU is active unless it was made inactive (the default value is Activo).</summary>
    public enum EstadoSKU
    {
        Activo,
        Inactivo
    }
}
