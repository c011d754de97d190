// Stand-in for the framework core: the exception that src/ throws on misuse.
using System;

namespace Volo.Abp;

public class AbpException : Exception
{
    public AbpException(string message)
        : base(message)
    {
    }
}
