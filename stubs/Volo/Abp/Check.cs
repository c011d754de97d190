// Stand-in for the framework core: the argument checks that src/ calls.
using System;

namespace Volo.Abp;

public static class Check
{
    public static T NotNull<T>(T value, string parameterName)
    {
        if (value == null)
        {
            throw new ArgumentNullException(parameterName);
        }

        return value;
    }

    public static int Positive(int value, string parameterName)
    {
        if (value <= 0)
        {
            throw new ArgumentException("Must be positive.", parameterName);
        }

        return value;
    }
}
