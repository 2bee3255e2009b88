/*
 * Member kinds, with getters and setters of fields and properties kept separate.
 */
namespace XLua
{
    public enum LazyMemberTypes
    {
        Method,
        FieldGet,
        FieldSet,
        PropertyGet,
        PropertySet,
        Event
    }
}
