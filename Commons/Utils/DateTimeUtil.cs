using System;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Bounds of date filters: a "from" date counts from the start of its day and a "to" date up
    /// to the end of its day.
    /// </summary>
    public static class DateTimeUtil
    {
        public static DateTime GetDateFloor(this DateTime fecha)
        {
            return fecha.Date;
        }

        public static DateTime GetDateFloorOrMinDate(this DateTime? fecha)
        {
            return fecha.HasValue ? fecha.Value.Date : DateTime.MinValue;
        }

        public static DateTime? GetDateFloorOrNull(this DateTime? fecha)
        {
            return fecha.HasValue ? fecha.Value.Date : (DateTime?)null;
        }

        public static DateTime? GetDateCeilingOrNull(this DateTime? fecha)
        {
            return fecha.HasValue ? FinDelDia(fecha.Value) : (DateTime?)null;
        }

        public static DateTime GetDateCeilingOrMaxDate(this DateTime? fecha)
        {
            return fecha.HasValue ? FinDelDia(fecha.Value) : DateTime.MaxValue;
        }

        private static DateTime FinDelDia(DateTime fecha)
        {
            return fecha.Date == DateTime.MaxValue.Date ? DateTime.MaxValue : fecha.Date.AddDays(1).AddTicks(-1);
        }
    }
}
