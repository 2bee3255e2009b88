/*
 * Returns a bool for the value at index idx of state L.
 */
namespace XLua
{
    using System;

    public delegate bool ObjectCheck(IntPtr L, int idx);
}
