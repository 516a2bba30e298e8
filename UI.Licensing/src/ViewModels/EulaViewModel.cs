/*
 * Supplies the end user license agreement window. The text comes from license.rtf in the
 * application's base directory, and the title is a localized string. The parent window given at
 * construction goes into the window parameters, so the dialog is owned by that window when one is
 * passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;

namespace UI.Licensing.ViewModels
{
    public class EulaViewModel : ViewBoss
    {
        /// <summary>
        /// The parent may be null, as when the About view's weak reference no longer has a target.
        /// </summary>
        public EulaViewModel(IGarsaliaWindow parent)
            : base(new WindowParameters(null, true, parent, true, true), null, true, true, true, true, null)
        {
        }

        public string DocumentSource
        {
            get
            {
                // try find form local path
                string curFilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "license.rtf");

                StringBuilder wholeFile = new StringBuilder();

                // The file is read again on every get and is not cached, so a missing or locked
                // file throws from here to the caller.
                using (var gc = new StreamReader(curFilePath))
                {
                    wholeFile.Append(gc.ReadToEnd());
                    // A line break is added after the contents.
                    wholeFile.AppendLine();
                }

            
                return wholeFile.ToString();
            }
        }

        public override string Title
        {
            get
            {
                return Strings.End_User_License_Agreement;
            }
        }
    }
}
