/*
 * Lists the supported scripting languages; Python is the only member.
 */
namespace UI.Scripting.Base
{
    public enum ScriptingLanguages
    {
        Python
    }
}
