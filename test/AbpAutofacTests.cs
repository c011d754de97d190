using System;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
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
        public virtual string Greet(string name) => "Hi " + name;
    }

    private class Shout : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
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
    public void Proxy_Generator_Builds_Working_Proxies_On_Shards()
    {
        var generator = new ProxyGenerator(new AbpShardedProxyBuilder(4));

        Assert.Equal("HI ANN", generator.CreateInterfaceProxyWithTarget<IGreeter>(new Greeter(), new Shout()).Greet("Ann"));
        Assert.Equal("HI BOB", generator.CreateClassProxy<Greeter>(new Shout()).Greet("Bob"));
        Assert.Same(generator.ProxyBuilder.CreateClassProxyType(typeof(Greeter), Type.EmptyTypes, ProxyGenerationOptions.Default),
            generator.ProxyBuilder.CreateClassProxyType(typeof(Greeter), Type.EmptyTypes, ProxyGenerationOptions.Default));
        Assert.Throws<ArgumentException>(() => new AbpShardedProxyBuilder(0));
    }
}
