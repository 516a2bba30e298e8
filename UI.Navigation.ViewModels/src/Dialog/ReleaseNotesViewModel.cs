/*
 * Loads the release notes text and exposes it as the document shown in a maximizable dialog.
 */
using System.IO;
using System.Reflection;
using System.Text;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;

namespace UI.Navigation.ViewModels.Dialog
{
    /// <summary>
    /// Shows release notes in a dialog.
    /// Reads from the "Readme.txt" file.
    /// </summary>
    public class ReleaseNotesViewModel : ViewBoss
    {
        /// <summary>
        /// No close callback and no parent window are passed, and the window may be maximized.
        /// </summary>
        public ReleaseNotesViewModel()
            : base(
               new WindowParameters(onClose: null,
                   parent: null, canMaximize: true)
               , null, true, true, true, true)
        { }

        public string DocumentSource
        {
            get
            {
                // GetDirectoryName returns null when given a root path. In that case an empty
                // document is shown instead of a file read.
                var location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (location == null)
                    return string.Empty;
                // The file is read again on every get, as UTF-8. A missing Readme.txt throws from
                // the getter.
                return File.ReadAllText(Path.Combine(location, "Readme.txt"), Encoding.UTF8);

            }
        }

        public override string Title => Strings.ReleaseNotesString;

    }
}
