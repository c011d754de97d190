// Stand-in for the framework core: the Castle core module that AbpAutofacModule depends on.
using Volo.Abp.Modularity;

namespace Volo.Abp.Castle;

public class AbpCastleCoreModule : AbpModule
{
}
