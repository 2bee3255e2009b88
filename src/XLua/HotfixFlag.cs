/*
 * Combinable bit flags with Stateless as zero; referencing Stateful fails compilation because its
 * Obsolete attribute marks an error.
 */
namespace XLua
{
    using System;

    [Flags]
    public enum HotfixFlag
    {
        Stateless = 0,

        [Obsolete("use xlua.util.state instead!", true)]
        Stateful = 1,

        ValueTypeBoxing = 2,
        IgnoreProperty = 4,
        IgnoreNotPublic = 8,
        Inline = 0x10,
        IntKey = 0x20
    }
}
