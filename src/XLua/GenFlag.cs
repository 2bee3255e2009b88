/*
 * Two flag values, with GCOptimize marked obsolete in favour of GCOptimizeAttribute.
 */
namespace XLua
{
    using System;

    public enum GenFlag
    {
        No,
        [Obsolete("use GCOptimizeAttribute instead")]
        GCOptimize
    }
}
