/*
 * Lets an implementing type expose a settable string Tenant_Id value.
 */
namespace Common.EntityFramework.Tenant;

public interface ITenant
{
    public string Tenant_Id { get; set; }
}
