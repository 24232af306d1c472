namespace MileLio.Commons.UI.Util
{
    using System;

    public static class DateHelper
    {
        /// <summary>
        /// Compara dos valores de fecha, ignorando la hora, y devuelve true si están dentro del rango permitido de tolerancia en días, false si no
        /// </summary>
        /// <param name="fecha1">Primera fecha</param>
        /// <param name="fecha2">Segunda fecha</param>
        /// <param name="toleranciaDias">Tolerancia permitida en días entre ambas fechas</param>
        /// <returns>True si la fecha1 y fecha2 pertenecen al mismo día (dentro de la tolerancia en días que se detalla), false si no</returns>
        /// <remarks>
        /// Basada en https://stackoverflow.com/questions/9731966/comparing-dates-with-tolerance-margin-in-c-sharp
        /// </remarks>
        public static bool FechaEsIgualFlexible(DateTime? fecha1, DateTime? fecha2, int toleranciaDias)
        {
            // A missing date never matches, even when both are null.
            if (!fecha1.HasValue || !fecha2.HasValue) return false;
            // Times are dropped first, so 1 Jan 23:59 and 2 Jan 00:01 are one day apart; with
            // tolerance 0 only the same calendar day matches.
            int dayDifference = Math.Abs((fecha1.Value.Date - fecha2.Value.Date).Days); //We use Math.Abs because we may need it for Dates and DateTimes.
            return dayDifference <= toleranciaDias;
        }       
    }
}
