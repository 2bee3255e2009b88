/*
 * Implementers expose one object through the read-only Target property.
 */
namespace XLua
{
    public interface RawObject
    {
        object Target { get; }
    }
}
