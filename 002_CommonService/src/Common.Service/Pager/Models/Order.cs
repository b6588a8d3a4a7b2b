/*
 * One sort key: a property or column name plus its direction, which JSON carries as the enum name
 * such as "DESC".
 */
using System.Text.Json.Serialization;


namespace Common.Service.Pager.Models
{
    public class Order
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public OrderSequence Sequence { get; set; }
    }
}
