/*
 * A stock count in a depot started on FechaInicio; FechaRegularizacion is nullable, so a count may
 * lack one.
 */
using System;

namespace MileLio.Entities
{
    public class Inventario : STEntity
    {
        public Deposito Deposito { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaRegularizacion { get; set; }
    }
}
