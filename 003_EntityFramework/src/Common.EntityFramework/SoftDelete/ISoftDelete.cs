/*
 * Lets an implementing type expose a settable boolean Is_Delete flag.
 */
namespace Common.EntityFramework.SoftDelete;

public interface ISoftDelete
{
    public bool Is_Delete { get; set; }
}
