using System;
using System.Collections;

namespace MileLio.Entities
{
    public static class ObjectWithChangeTrackerExtensions
    {
        /// <summary>
        /// Starts tracking on the entity and on what each navigation reaches: a related entity, or
        /// every entity of a related collection.
        /// </summary>
        public static void StartTrackings<T>(this T entity, params Func<T, object>[] navegaciones) where T : IObjectWithChangeTracker
        {
            entity.StartTracking();
            foreach (Func<T, object> navegacion in navegaciones)
            {
                object relacionado = navegacion(entity);
                if (relacionado is IObjectWithChangeTracker relacionadoTracker)
                {
                    relacionadoTracker.StartTracking();
                }
                else if (relacionado is IEnumerable coleccion)
                {
                    foreach (object item in coleccion)
                    {
                        (item as IObjectWithChangeTracker)?.StartTracking();
                    }
                }
            }
        }
    }
}
