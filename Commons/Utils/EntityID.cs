using System;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The ID of an entity of type T, passed where a method needs the entity only to find it.
    /// Two EntityID of the same type are equal when their IDs are equal.
    /// </summary>
    public class EntityID<T> : IEquatable<EntityID<T>>
    {
        public EntityID(long id)
        {
            ID = id;
        }

        public long ID { get; }

        public bool Equals(EntityID<T> other)
        {
            return !(other is null) && ID == other.ID;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityID<T>);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public static bool operator ==(EntityID<T> a, EntityID<T> b)
        {
            return a is null ? b is null : a.Equals(b);
        }

        public static bool operator !=(EntityID<T> a, EntityID<T> b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }
}
