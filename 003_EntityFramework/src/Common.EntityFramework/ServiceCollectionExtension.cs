/*
 * Registers the repository and the unit of work as open generics. A request for any closed
 * IRepository builds the matching Repository, whose TDbContext must itself be registered in the
 * container.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Common.EntityFramework;

/// <summary>
/// Microsoft.Extensions.DependencyInjection
/// </summary>
public static class ServiceCollectionExtension
{
    /// <summary>
    /// 注册仓储类
    /// </summary>
    /// <param name="services"></param>
    /// <param name="efServiceLifetime"></param>
    /// <returns></returns>
    public static IServiceCollection AddEFRepository(this IServiceCollection services, ServiceLifetime efServiceLifetime = ServiceLifetime.Scoped)
    {
        // TryAdd skips a service type that is already registered, so an earlier custom
        // registration wins. The lifetime defaults to Scoped.
        services.TryAdd(new ServiceDescriptor(typeof(IRepository<,>), typeof(Repository<,>), efServiceLifetime));
        services.TryAdd(new ServiceDescriptor(typeof(IUnitOfWork<>), typeof(UnitOfWork<>), efServiceLifetime));

        return services;
    }
}
