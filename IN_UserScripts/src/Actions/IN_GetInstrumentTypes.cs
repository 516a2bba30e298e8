/*
 * Script command that lists the names of the instrument add-ins known to InstrumentManager. Run
 * fills InstrumentNames, and FindByRegEx then searches that list, so Run must come first.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(null, Description = "Get a listing of available instrument types.")]
    public class IN_GetInstrumentTypes : IN_UserScripts.Actions.Base.ScriptableCommand
    {
        [Run("Creates the list of available instrument types.")]
        public override bool Run()
        {
            // A new list is made on each run, so repeated runs do not pile up names.
            InstrumentNames = new List<string>();
            foreach(var instInfo  in InstrumentManager.GetAllAddinInfo())
             {
                InstrumentNames.Add(instInfo.Name);
            }

            this.ExecutedSuccessfully = true;
            return this.ExecutedSuccessfully;
        }

        /// <summary>
        /// Instrument types listing - set after Run().
        /// </summary>
        [Output("Instrument types listing - set after Run().")]
        public List<string> InstrumentNames { get; private set; }


        /// <summary>
        /// Search resulting string list by regex.  Returns 1st occurance.
        /// </summary>
        [ScriptableMethod("Search resulting string list by regex.  Returns 1st occurance.")]
        public string FindByRegEx(string pattern)
        {
            List<string> matches = new List<string>();
            // An invalid pattern, or InstrumentNames still null before Run, throws here and is
            // swallowed, which leaves matches empty.
            try
            {

                Regex re = new Regex(pattern);
                foreach(string name in InstrumentNames)
                {
                    if (re.IsMatch(name))
                    {
                        matches.Add(name);
                    }
                }
            }
            catch (System.Exception) { }

            // An empty string means no match. Otherwise the first match in add-in order is
            // returned, e.g. pattern "^La" over Laser, Lathe yields Laser.
            string result = "";
            if (matches.Count > 0)
                result = matches[0];

            return result;
        }
   }
}
