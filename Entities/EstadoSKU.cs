namespace MileLio.Entities
{
    public enum EstadoSKU
    {
        Inactivo
    }
}
