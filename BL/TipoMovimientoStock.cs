namespace MileLio.Common.BL
{
    /// <summary>What made a stock move (MovimientoStock.TipoMovimiento).</summary>
    internal enum TipoMovimientoStock
    {
        /// <summary>A confirmed delivery note takes the units out of its origin warehouse.</summary>
        SalidaRemito = 1,
        /// <summary>Units of a confirmed note that were not found when it was delivered go back to the origin.</summary>
        DevolucionNoEncontrada = 2,
        /// <summary>A received delivery note puts the units received in its destination warehouse.</summary>
        IngresoRemito = 3,
        /// <summary>A reception difference resolved by adjusting stock: the missing units leave the origin's books, the extra ones are taken from it.</summary>
        AjusteDiferenciaRemito = 4,
        /// <summary>An inventory count regularised: counted less expected.</summary>
        AjusteInventario = 5,
        /// <summary>Packs opened: the packs leave, their components come in.</summary>
        AperturaPack = 6,
        /// <summary>Packs made: the components leave, the packs come in.</summary>
        ArmadoPack = 7,
        /// <summary>A partial delivery of a purchase order received.</summary>
        IngresoOrdenCompra = 8,
    }
}
