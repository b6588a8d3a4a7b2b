/*
 * Names four database engines as a choice of provider.
 */
namespace Common.Frame.Enums
{
    /// <summary> 数据库类型 </summary>
    public enum DatabaseType
    {
        SqlServer,
        MySql,
        PostgreSql,
        SQLite
    }
}
