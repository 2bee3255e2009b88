/*
 * Returns an object for the value at index idx of state L, given a target object.
 */
namespace XLua
{
    using System;

    public delegate object ObjectCast(IntPtr L, int idx, object target);
}
