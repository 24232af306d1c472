/*
 * A Vale entity with its EstadoVale and an optional FechaVencimiento.
 */
using System;

namespace MileLio.Entities
{
    public class Vale : STEntity
    {
        public EstadoVale Estado { get; set; }
        public DateTime? FechaVencimiento { get; set; }
    }
}
