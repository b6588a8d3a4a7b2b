/*
 * Holds a property name, its column name and a value, each of which may be null.
 */
namespace Common.EntityFramework.Models;

public class KeyValue
{
    public string? PropertyName { get; set; }

    public string? ColumnName { get; set; }

    public object? Value { get; set; }
}
