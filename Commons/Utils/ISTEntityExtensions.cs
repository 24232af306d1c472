using System.Collections.Generic;
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.Utils
{
    public static class ISTEntityExtensions
    {
        /// <summary>
        /// The entity's EntityID, or null for a null entity (an unset filter or selection).
        /// </summary>
        public static EntityID<T> GetEntityID<T>(this T entity) where T : ISTEntity
        {
            return entity == null ? null : new EntityID<T>(entity.ID);
        }

        /// <summary>
        /// True while the entity has not been saved yet (its ID is still 0).
        /// </summary>
        public static bool IsNewEntity(this ISTEntity entity)
        {
            return entity.ID == 0;
        }

        /// <summary>
        /// Starts tracking on every entity of the collection; a null collection is ignored.
        /// </summary>
        public static void StartCollectionTrackings<T>(this IEnumerable<T> entities) where T : ISTEntity
        {
            if (entities == null)
                return;

            foreach (T entity in entities)
            {
                if (entity != null)
                    entity.StartNulleableTracking();
            }
        }
    }
}
