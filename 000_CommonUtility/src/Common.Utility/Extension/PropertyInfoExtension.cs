/*
 * Turns a PropertyInfo into a Func that reads that property from a given instance by reflection on
 * every call, returning value types boxed as object.
 */
using System;
using System.Reflection;

namespace Common.Utility.Extension
{
    public static class PropertyInfoExtension
    {
        /// <summary>
        /// 获取属性的取值委托
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public static Func<T, object> GetValueGetter<T>(this PropertyInfo propertyInfo)
        {
            return e => propertyInfo.GetValue(e);
        }
    }
}
