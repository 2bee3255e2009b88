/*
 * Token kinds Code, Eval and Text, valued 0, 1 and 2.
 */
namespace XLua.TemplateEngine
{
    public enum TokenType
    {
        Code,
        Eval,
        Text
    }
}
