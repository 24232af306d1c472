/*
 * Builds a selection row from a Vale, turning its state into two flags, Cancelado and Utilizado; a
 * state that is neither leaves both false.
 */
using System;
using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    public class ValeSelectionData : EntitySelectionData<Vale>
    {
        public bool Cancelado { get; set; }
        public bool Utilizado { get; set; }
        public DateTime? Vencimiento { get; set; }

        public override EntitySelectionData CreateSelectionDataFromEntity(ISTEntity entity)
        {
            // The cast throws InvalidCastException for any entity that is not a Vale.
            var vale = (Vale)entity;
            return new ValeSelectionData
            {
                ID = vale.ID,
                Cancelado = vale.Estado == EstadoVale.Cancelado,
                Utilizado = vale.Estado == EstadoVale.Utilizado,
                Vencimiento = vale.FechaVencimiento
            };
        }
    }
}
