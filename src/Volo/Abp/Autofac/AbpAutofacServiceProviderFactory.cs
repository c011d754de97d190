using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp.Autofac;

// Builds on the builder that UseAutofac put into the collection, so registrations made on it are kept.
public class AbpAutofacServiceProviderFactory : IServiceProviderFactory<ContainerBuilder>
{
    private readonly ContainerBuilder _builder;

    public AbpAutofacServiceProviderFactory(ContainerBuilder builder)
    {
        _builder = Check.NotNull(builder, nameof(builder));
    }

    public ContainerBuilder CreateBuilder(IServiceCollection services)
    {
        _builder.Populate(services);
        return _builder;
    }

    public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder)
    {
        return new AutofacServiceProvider(containerBuilder.Build());
    }
}
