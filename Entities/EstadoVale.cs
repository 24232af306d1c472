namespace MileLio.Entities
{
    public enum EstadoVale
    {
        Cancelado,
        Utilizado
    }
}
