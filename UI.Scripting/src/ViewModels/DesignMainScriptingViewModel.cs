/*
 * Gives MainScriptingViewModel a constructor without arguments that starts it with no breakpoint
 * service and fills the execution output with a block of repeated sample lines.
 */
namespace UI.Scripting.ViewModels
{
    public class DesignMainScriptingViewModel: MainScriptingViewModel
    {
        /// <summary>
        /// Passes null as the breakpoint service, which the base constructor skips.
        /// </summary>
        public DesignMainScriptingViewModel() : base(null)
        {
            // The verbatim string starts with a line break and mixes short, joined and blank
            // lines, so the output text begins with an empty line.
            Helper.ExecutionService.ExecutionOutput =
                @"
this is a test of some really long output
this is a test of some really long output
this is a test of some really long output
this is a test of some really long output
this is a test of some really long output
this is a test of some really long outputthis is a test of some really long output
this is a test of some really long output
this is a test of some really long output this is a test of some really long output
this is a test of some really long output
this is a test of some really long output

this is a test of some really long outputthis is a test of some really long outputthis is a test of some really long output
this is a test of some really long output
this is a test of some really long output
this is a test of some really long output
this is a test of some really long output
";
        }
    }
}
