using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Linq;
using System.Collections.Generic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Sets an option on an object that doesn't require recompuation.
    /// </summary>
    [ExposeToScripting(Description = "Sets an option on an object that does not require recomputation.")]
    public class IN_SetSimpleOption : ScriptingCommandWithFacade<SetCosmeticPropertyOrFieldInBuildingCommand>
    {
        /// <summary>
        /// Copies a recorded command back into the script's inputs, so replaying it rebuilds an
        /// equivalent command. A null command leaves the current inputs unchanged.
        /// </summary>
        protected override void OnSetThisFromCommand(SetCosmeticPropertyOrFieldInBuildingCommand cmd)
        {
            if (cmd == null)
                return;
            OptionName = cmd.FieldOrPropName;
            Objects = cmd.Instances;
            NewValue = cmd.NewValue;
            // The as cast gives null for any entry that is not a Toy, and the list itself stays
            // null when the command has no refresh list.
            this.DataChanged = cmd.ToRequestDirtSweepAfterChange?.Select(t => (t as GARSALIA.Data.Framework.Toy).Wrap()).ToList();
        }
        /// <summary>
        /// Data that is to be refreshed after the change.
        /// </summary>
        [Input("Data that is to be refreshed after the change.")]
        public List<IN_Data> DataChanged { get; set; }
        /// <summary>
        /// The new value for the given OptionName in the given Objects.
        /// </summary>
        [Input("The new value for the given OptionName in the Objects.")]
        public object NewValue { get; set; }
        /// <summary>
        /// Objects to be modified.
        /// </summary>
        [Input("The objects that are to be modified.")]
        public IList<object> Objects { get; set; }
        /// <summary>
        /// Option of the Object to modify.
        /// </summary>
        [Input("The name of the option to modify.")]
        public string OptionName { get; set; }


        protected override SetCosmeticPropertyOrFieldInBuildingCommand OnGetCommandFromThis()
        {
            // Each DataChanged entry must wrap an object that implements IExposeToy, or the cast
            // throws. A null DataChanged passes null through rather than an empty sequence.
            return new SetCosmeticPropertyOrFieldInBuildingCommand(Facade, Objects, OptionName, NewValue, DataChanged?.Select(d => ((IExposeToy)d.Object).GetToy()));
        }
    }
}
