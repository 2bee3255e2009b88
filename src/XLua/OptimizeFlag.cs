/*
 * A [Flags] enum in which Default is 0 and PackAsTable is 1.
 */
namespace XLua
{
    using System;

    [Flags]
    public enum OptimizeFlag
    {
        Default,
        PackAsTable
    }
}
