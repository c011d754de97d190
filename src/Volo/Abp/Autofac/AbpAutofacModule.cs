/*
 * Declares a module with no body whose one effect is its dependency on AbpCastleCoreModule.
 */
using Volo.Abp.Castle;
using Volo.Abp.Modularity;

namespace Volo.Abp.Autofac;

[DependsOn(
    typeof(AbpCastleCoreModule)
)]
public class AbpAutofacModule : AbpModule
{

}
