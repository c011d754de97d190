/*
 * Wires Autofac into a service collection. UseAutofac stores one ContainerBuilder in the
 * collection and registers a provider factory that holds the same builder, so registrations added
 * through GetContainerBuilder reach that factory. UseAutofac must run before GetContainerBuilder.
 */
using System;
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Autofac;

namespace Microsoft.Extensions.DependencyInjection;

public static class AbpAutofacServiceCollectionExtensions
{
    public static IServiceCollection UseAutofac(this IServiceCollection services)
    {
        Check.NotNull(services, nameof(services));

        var builder = new ContainerBuilder();
        // Storing the builder as an object entry is what lets GetContainerBuilder return this
        // exact instance later.
        services.AddObject(builder);
        return services.AddSingleton<IServiceProviderFactory<ContainerBuilder>>(new AbpAutofacServiceProviderFactory(builder));
    }

    public static ContainerBuilder GetContainerBuilder(this IServiceCollection services)
    {
        Check.NotNull(services, nameof(services));

        var builder = services.GetObjectOrNull<ContainerBuilder>();
        if (builder == null)
        {
            throw new AbpException("Could not find ContainerBuilder. Be sure that you have called UseAutofac method before!");
        }

        return builder;
    }

    public static IServiceProvider BuildAutofacServiceProvider(this IServiceCollection services, Action<ContainerBuilder> builderAction = null)
    {
        // A null builderAction is passed through unchanged.
        return services.BuildServiceProviderFromFactory(builderAction);
    }
}
