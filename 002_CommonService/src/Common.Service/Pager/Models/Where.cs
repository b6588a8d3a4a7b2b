/*
 * One filter condition: Logic joins it to the conditions before it, and Value is text that In,
 * NotIn and Between split on commas. Both enums travel in JSON as names.
 */
using System.Text.Json.Serialization;


namespace Common.Service.Pager.Models
{
    public class Where
    {
        /// <summary>
        /// 前置逻辑or还是and
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public WhereLogic Logic { get; set; }

        /// <summary>
        /// 筛选的字段
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 筛选逻辑
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public WhereOperator Operator { get; set; }

        /// <summary>
        /// 筛选值
        /// </summary>
        public string Value { get; set; }
    }
}
