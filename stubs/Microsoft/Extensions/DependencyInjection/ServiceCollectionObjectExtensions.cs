// Stand-in for the framework core: objects kept in the collection, and a build through its factory.
using System;
using System.Linq;
using Volo.Abp;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionObjectExtensions
{
    // Held, so the object is not registered as a service of its own type.
    private sealed record ObjectHolder<T>(T Value);

    public static IServiceCollection AddObject<T>(this IServiceCollection services, T obj)
    {
        return services.AddSingleton(new ObjectHolder<T>(obj));
    }

    public static T GetObjectOrNull<T>(this IServiceCollection services)
        where T : class
    {
        return (services.FirstOrDefault(d => d.ServiceType == typeof(ObjectHolder<T>))?.ImplementationInstance as ObjectHolder<T>)?.Value;
    }

    public static IServiceProvider BuildServiceProviderFromFactory<TContainerBuilder>(
        this IServiceCollection services,
        Action<TContainerBuilder> builderAction = null)
    {
        var factory = services.FirstOrDefault(d => d.ServiceType == typeof(IServiceProviderFactory<TContainerBuilder>))
            ?.ImplementationInstance as IServiceProviderFactory<TContainerBuilder>
            ?? throw new AbpException($"No IServiceProviderFactory<{typeof(TContainerBuilder).Name}> is registered.");

        var builder = factory.CreateBuilder(services);
        builderAction?.Invoke(builder);
        return factory.CreateServiceProvider(builder);
    }
}
