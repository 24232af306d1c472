using System;
using System.Collections.Generic;
using MileLio.Entities;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// What the closing of a register prints (the report and the Z ticket): the session, from its
    /// opening to the closing, and the values counted.
    /// </summary>
    public class CierreCajaDatos
    {

        public string Sucursal { get; set; }

        public string Caja { get; set; }

        public string Usuario { get; set; }

        public string SerieNumero { get; set; }

        public DateTime? FechaApertura { get; set; }

        public DateTime FechaCierre { get; set; }

        public decimal TotalVentasML { get; set; }

        public decimal MontoDiferencia { get; set; }

        public string Comentarios { get; set; }

        public List<ArqueoCajaValorSelectionData> Valores { get; set; }
    }
}
