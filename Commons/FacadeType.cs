namespace MileLio.Commons
{
    /// <summary>The kind of program that a facade serves, set from the program's settings.</summary>
    public enum FacadeType
    {
        MileLioManager,
        PuntoDeVenta,
    }
}
