/*
 * String constants naming the main scripting and running-script regions.
 */
namespace UI.Scripting.Wpf.Views
{
    public class ScriptRegions
    {
        public const string MainScripting = "MainScripting";
        public const string RunningScript = "RunningScript";
    }
}
