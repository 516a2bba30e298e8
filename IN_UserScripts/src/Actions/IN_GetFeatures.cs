/*
 * Script command that, when run, wraps every toy view model in the facade into Items and reports
 * success.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(null, Description = "Gets items in file")]
    public class IN_GetFeatures : IN_UserScripts.Actions.Base.ScriptableCommand
    {
        public override bool Run()
        {
            // Items is rebuilt on each run and stays null until Run is called.
            Items = Facade.AllToyViewModels.Select(ObjectFactory.Wrap).ToList();
            return true;
        }


        /// <summary>
        /// All Items in File
        /// </summary>
        [Input("All Items in File")]
        public System.Collections.Generic.List<IN_UserScripts.Data.Base.IN_Data> Items { get; private set; }
   }
}
