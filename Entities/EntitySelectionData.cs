using System;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;

namespace MileLio.Entities
{
    /// <summary>
    /// A row of a search grid: the ID of the entity it stands for, plus the columns shown.
    /// </summary>
    public class EntitySelectionData
    {
        public long ID { get; set; }

        /// <summary>
        /// The row's check in a multiple selection.
        /// </summary>
        public bool IsMultiSelected { get; set; }

        public EntityID<T> GetSelectionEntityID<T>() where T : ISTEntity
        {
            return new EntityID<T>(ID);
        }

        /// <summary>
        /// Fills a new row of this type from the entity. Each row type that is built this way
        /// overrides it.
        /// </summary>
        public virtual EntitySelectionData CreateSelectionDataFromEntity(ISTEntity entity)
        {
            throw new NotSupportedException(GetType().Name + " no se crea a partir de una entidad.");
        }
    }
}
