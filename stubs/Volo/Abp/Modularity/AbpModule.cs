// Stand-in for the framework core: the base of modules and their declared dependencies.
using System;

namespace Volo.Abp.Modularity;

public abstract class AbpModule
{
}

public class DependsOnAttribute : Attribute
{
    public Type[] ModuleTypes { get; }

    public DependsOnAttribute(params Type[] moduleTypes)
    {
        ModuleTypes = moduleTypes;
    }
}
