using System;
using System.Linq.Expressions;

namespace MileLio.Entities
{
    public static class STEntityExtensions
    {
        /// <summary>
        /// The ID of the entity that the given property references, or 0 when it references none.
        /// </summary>
        public static long ReferenceID<TEntity, TReference>(this TEntity entity, Expression<Func<TEntity, TReference>> reference)
            where TReference : STEntity
        {
            TReference referenced = reference.Compile()(entity);
            return referenced == null ? 0 : referenced.ID;
        }
    }
}
