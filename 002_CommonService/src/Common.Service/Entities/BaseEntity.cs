/*
 * Base for persisted entities with a string Id key; nothing here assigns Id, so it starts null.
 * Equality and hashing use Id alone: two entities with null Ids compare equal, and GetHashCode
 * throws NullReferenceException while Id is null.
 */
namespace Common.Service.Entities
{
    public class BaseEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public virtual string Id { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is BaseEntity))
            {
                return false;
            }

            return this.Id == (obj as BaseEntity).Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(BaseEntity left,BaseEntity right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(BaseEntity left, BaseEntity right)
        {
            return !(left == right);
        }
    }
}
