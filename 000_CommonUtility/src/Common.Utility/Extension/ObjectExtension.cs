using System.Text.Json;

namespace Common.Utility.Extension
{
    public static class ObjectExtension
    {
        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name">属性名称</param>
        /// <param name="value">属性值</param>
        public static void SetPropertyValue(this object obj, string name, object value)
        {
            obj.GetType().GetProperty(name).SetValue(obj, value);
        }

        /// <summary>
        /// 对象是否为指定类型（或其派生类型）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsAssignableFrom<T>(this object obj)
        {
            return typeof(T).IsAssignableFrom(obj.GetType());
        }

        /// <summary>
        /// 转换为Json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(this object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType());
        }
    }
}
