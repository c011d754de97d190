/*
 * Spreads Castle DynamicProxy type generation over several independent DefaultProxyBuilder shards,
 * picking one by a hash of the proxied type's simple name. Each create method forwards to the
 * chosen shard, then records the generated type's public constructors before returning it. Setting
 * Logger updates every shard, while Logger and ModuleScope reads come from the first shard only.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.Core.Logging;
using Castle.DynamicProxy;

namespace Volo.Abp.Autofac;

public class AbpShardedProxyBuilder : IProxyBuilder
{
    public int ShardCount => _shards.Length;

    public ILogger Logger
    {
        // Shard 0 stands for all shards here because the setter gives each shard the same logger.
        get => _shards[0].Logger;
        set
        {
            foreach (var shard in _shards)
            {
                shard.Logger = value;
            }
        }
    }

    /// <summary>
    /// Only the first shard's scope is returned, though the other shards were built separately.
    /// </summary>
    public ModuleScope ModuleScope => _shards[0].ModuleScope;

    private readonly DefaultProxyBuilder[] _shards;
    /// <summary>
    /// Keyed weakly by proxy type, so an entry lives only as long as its type, and each type's
    /// constructor array is computed once.
    /// </summary>
    private readonly ConditionalWeakTable<Type, ConstructorInfo[]> _constructors = new ConditionalWeakTable<Type, ConstructorInfo[]>();

    public AbpShardedProxyBuilder(int shardCount)
    {
        // A positive count keeps the modulus in ShardFor from dividing by zero.
        Check.Positive(shardCount, nameof(shardCount));

        _shards = new DefaultProxyBuilder[shardCount];
        for (var i = 0; i < shardCount; i++)
        {
            _shards[i] = new DefaultProxyBuilder();
        }
    }

    public Type CreateClassProxyType(
        Type classToProxy,
        Type[] additionalInterfacesToProxy,
        ProxyGenerationOptions options)
    {
        return RetainConstructors(ShardFor(classToProxy).CreateClassProxyType(classToProxy, additionalInterfacesToProxy, options));
    }

    public Type CreateClassProxyTypeWithTarget(
        Type classToProxy,
        Type[] additionalInterfacesToProxy,
        ProxyGenerationOptions options)
    {
        return RetainConstructors(ShardFor(classToProxy).CreateClassProxyTypeWithTarget(classToProxy, additionalInterfacesToProxy, options));
    }

    public Type CreateInterfaceProxyTypeWithTarget(
        Type interfaceToProxy,
        Type[] additionalInterfacesToProxy,
        Type targetType,
        ProxyGenerationOptions options)
    {
        return RetainConstructors(ShardFor(interfaceToProxy)
            .CreateInterfaceProxyTypeWithTarget(interfaceToProxy, additionalInterfacesToProxy, targetType, options));
    }

    public Type CreateInterfaceProxyTypeWithTargetInterface(
        Type interfaceToProxy,
        Type[] additionalInterfacesToProxy,
        ProxyGenerationOptions options)
    {
        return RetainConstructors(ShardFor(interfaceToProxy)
            .CreateInterfaceProxyTypeWithTargetInterface(interfaceToProxy, additionalInterfacesToProxy, options));
    }

    public Type CreateInterfaceProxyTypeWithoutTarget(
        Type interfaceToProxy,
        Type[] additionalInterfacesToProxy,
        ProxyGenerationOptions options)
    {
        return RetainConstructors(ShardFor(interfaceToProxy)
            .CreateInterfaceProxyTypeWithoutTarget(interfaceToProxy, additionalInterfacesToProxy, options));
    }

    private Type RetainConstructors(Type proxyType)
    {
        // GetValue adds an entry only when the type is absent, and the returned array is
        // deliberately discarded.
        _constructors.GetValue(proxyType, type => type.GetConstructors());
        return proxyType;
    }

    private DefaultProxyBuilder ShardFor(Type proxiedType)
    {
        // The mask clears the sign bit so the remainder is non-negative; for example, a hash of -5
        // becomes 2147483643, which picks shard 3 of 4. Types with equal names in different
        // namespaces share a shard.
        return _shards[(StringComparer.Ordinal.GetHashCode(proxiedType.Name) & 0x7FFFFFFF) % _shards.Length];
    }
}
