using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    /// <summary>
    /// A search row whose entity type is known, so that its ID comes back typed.
    /// </summary>
    public class EntitySelectionData<T> : EntitySelectionData where T : ISTEntity
    {
        public EntityID<T> GetSelectionEntityID()
        {
            return GetSelectionEntityID<T>();
        }

        /// <summary>
        /// The same ID as GetSelectionEntityID, for code that asks a row for its entity's ID as it
        /// would ask the entity.
        /// </summary>
        public EntityID<T> GetEntityID()
        {
            return GetSelectionEntityID<T>();
        }
    }
}
