/*
 * Prints the modules AbpAutofacModule declares as dependencies, then resolves a Greeter from an
 * Autofac provider built from a service collection, and finally wraps that greeter in an interface
 * proxy whose interceptor upper-cases what it returns.
 */
#:project ../src/Volo.Abp.Autofac.csproj
// Castle emits proxy types at run time, which file-based programs turn off by default.
#:property PublishAot=false
using System.Reflection;
using Autofac;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Autofac;
using Volo.Abp.Modularity;

var dependsOn = typeof(AbpAutofacModule).GetCustomAttribute<DependsOnAttribute>()!.ModuleTypes;
Console.WriteLine("Depends on: " + string.Join(", ", dependsOn.Select(t => t.Name)));

var services = new ServiceCollection().UseAutofac();
services.AddSingleton<Greeter>();
// This string is what Greeter's word parameter receives, so the resolved greeter prints "Resolved:
// Hello Ann".
services.GetContainerBuilder().RegisterInstance("Hello");
var greeter = services.BuildAutofacServiceProvider().GetRequiredService<Greeter>();
Console.WriteLine("Resolved: " + greeter.Greet("Ann"));

var generator = new ProxyGenerator(new AbpShardedProxyBuilder(4));
// Shout lets the target run first and then upper-cases its result, so this prints "Proxied: HELLO
// BOB".
Console.WriteLine("Proxied: " + generator.CreateInterfaceProxyWithTarget<IGreeter>(greeter, new Shout()).Greet("Bob"));

public interface IGreeter
{
    string Greet(string name);
}

public class Greeter(string word) : IGreeter
{
    public string Greet(string name) => $"{word} {name}";
}

public class Shout : IInterceptor
{
    public void Intercept(IInvocation invocation)
    {
        invocation.Proceed();
        invocation.ReturnValue = $"{invocation.ReturnValue}".ToUpperInvariant();
    }
}
