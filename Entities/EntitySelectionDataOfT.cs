using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    /// <summary>
    /// A search row whose entity type is known, so that its ID comes back typed.
    /// </summary>
    public class EntitySelectionData<T> : EntitySelectionData where T : ISTEntity
    {
        /// <summary>
        /// The same ID as GetSelectionEntityID, for code that asks a row for its entity's ID as it
        /// would ask the entity.
        /// </summary>
        public EntityID<T> GetEntityID()
        {
            return GetSelectionEntityID<T>();
        }
    }

    public static class EntitySelectionDataExtensions
    {
        /// <summary>
        /// The row's ID, typed; null for no row (nothing chosen).
        /// </summary>
        public static EntityID<T> GetSelectionEntityID<T>(this EntitySelectionData<T> row) where T : ISTEntity
        {
            return row?.GetSelectionEntityID<T>();
        }
    }
}
