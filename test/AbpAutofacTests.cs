/*
 * Checks the Autofac integration: the module's declared dependency, that UseAutofac's provider
 * factory shares the builder GetContainerBuilder returns, AbpException without UseAutofac,
 * resolution from all three registration sources, and working, cached proxies from the sharded
 * proxy builder.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Castle;
using Volo.Abp.Modularity;
using Xunit;

namespace Volo.Abp.Autofac.Tests;

public class AbpAutofacTests
{
    public interface IGreeter
    {
        string Greet(string name);
    }

    public class Greeter : IGreeter
    {
        /// <summary>
        /// Virtual is required so CreateClassProxy can override Greet and route calls through
        /// Shout; a non-virtual method would run directly and the interceptor would be skipped.
        /// </summary>
        public virtual string Greet(string name) => "Hi " + name;
    }

    private class Shout : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
            // Proceed must come first so ReturnValue holds the target's result, and the cast
            // assumes every intercepted method returns a string.
            invocation.ReturnValue = ((string)invocation.ReturnValue).ToUpperInvariant();
        }
    }

    [Fact]
    public void Module_Depends_On_Castle_Core_Module()
    {
        var dependencies = typeof(AbpAutofacModule).GetCustomAttributes<DependsOnAttribute>().SelectMany(a => a.ModuleTypes);

        Assert.Equal(new[] { typeof(AbpCastleCoreModule) }, dependencies);
    }

    [Fact]
    public void Container_Builder_Is_The_One_UseAutofac_Added()
    {
        var services = new ServiceCollection().UseAutofac();
        var factory = services.Select(d => d.ImplementationInstance).OfType<IServiceProviderFactory<ContainerBuilder>>().Single();

        // Assert.Same requires the identical instance, so registrations made through
        // GetContainerBuilder land in the builder the factory hands on.
        Assert.Same(factory.CreateBuilder(services), services.GetContainerBuilder());
    }

    [Fact]
    public void Without_UseAutofac_Lookup_And_Build_Fail()
    {
        var services = new ServiceCollection();

        Assert.Contains("UseAutofac", Assert.Throws<AbpException>(() => services.GetContainerBuilder()).Message);
        Assert.Throws<AbpException>(() => services.BuildAutofacServiceProvider());
    }

    [Fact]
    public void Provider_Resolves_From_Collection_Builder_And_Builder_Action()
    {
        var services = new ServiceCollection().UseAutofac();
        services.AddSingleton<Greeter>();
        services.GetContainerBuilder().RegisterType<Shout>();

        var provider = services.BuildAutofacServiceProvider(builder => builder.RegisterInstance("action"));

        Assert.NotNull(provider.GetService<Greeter>());
        Assert.NotNull(provider.GetService<Shout>());
        Assert.Equal("action", provider.GetService<string>());
    }

    [Fact]
    public void Proxy_Generator_Builds_Working_Proxies_On_Shards()
    {
        var generator = new ProxyGenerator(new AbpShardedProxyBuilder(4));

        // Both proxy kinds must pass through Shout, turning "Hi Ann" into "HI ANN".
        Assert.Equal("HI ANN", generator.CreateInterfaceProxyWithTarget<IGreeter>(new Greeter(), new Shout()).Greet("Ann"));
        Assert.Equal("HI BOB", generator.CreateClassProxy<Greeter>(new Shout()).Greet("Bob"));
        // Asking twice with the same arguments must return the very same Type, showing the proxy
        // type is reused rather than generated again.
        Assert.Same(generator.ProxyBuilder.CreateClassProxyType(typeof(Greeter), Type.EmptyTypes, ProxyGenerationOptions.Default),
            generator.ProxyBuilder.CreateClassProxyType(typeof(Greeter), Type.EmptyTypes, ProxyGenerationOptions.Default));
        Assert.Throws<ArgumentException>(() => new AbpShardedProxyBuilder(0));
    }
}
