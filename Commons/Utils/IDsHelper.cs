/*
 * Each of the three helpers turns a null entity or EntityID into a null result, so callers need no
 * null check of their own.
 */
using MileLio.Commons.Interfaces;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Null-tolerant conversions between entities, their EntityID and their bare ID.
    /// </summary>
    public static class IDsHelper
    {
        public static EntityID<T> GetEntityID<T>(T entity) where T : ISTEntity
        {
            // This calls the ISTEntityExtensions extension method, which returns null for a null
            // entity instead of throwing.
            return entity.GetEntityID();
        }

        public static long? GetIDOrNull<T>(EntityID<T> entityID)
        {
            return entityID == null ? (long?)null : entityID.ID;
        }

        public static long? IdOrNull(this ISTEntity entity)
        {
            return entity == null ? (long?)null : entity.ID;
        }
    }
}
