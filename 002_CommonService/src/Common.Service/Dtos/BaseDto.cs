/*
 * Base for data transfer objects whose identity is the string Id, which each new instance gets as
 * a fresh GUID string. Equals, GetHashCode and both operators compare Id only, so objects of
 * different subclasses with the same Id are equal. == returns true for two nulls.
 */
using System;


namespace Common.Service.Dtos
{
    public class BaseDto
    {
        public BaseDto()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 主键
        /// </summary>
        public virtual string Id { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is BaseDto))
            {
                return false;
            }

            return this.Id == (obj as BaseDto).Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static bool operator ==(BaseDto left, BaseDto right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(BaseDto left, BaseDto right)
        {
            return !(left == right);
        }
    }
}
