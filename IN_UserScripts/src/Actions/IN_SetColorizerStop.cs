/*
 * Lets a script set the stop of a given type on the colorizers of one or more owners. Type travels
 * as a string: building a command parses it into ColorizerStopType, and reading a command turns
 * the enum back into its name. A static autocomplete helper offers the enum names for Type, so
 * script values match what the parse expects. NewValue is copied both ways unchanged.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Set the stop type for a given colorizer")]
    public class IN_SetColorizerStop : ScriptingCommandWithFacade<SetColorizerStopCommand>
    {
        /// <summary>
        /// The items that own the colorizer.
        /// </summary>
        [Input("Colorizer owner(s).")]
        public List<IN_Data> Parents { get; set; }

        /// <summary>
        /// The value of the stop.
        /// </summary>
        [Input("The value of the stop.")]
        public double NewValue { get; set; }

        /// <summary>
        /// The stop type.
        /// </summary>
        [Input("The stop type.")]
        public string Type { get; set; }

        protected override SetColorizerStopCommand OnGetCommandFromThis()
        {
            // A missing Type is logged and yields no command. Parents and NewValue are not
            // checked, and NewValue defaults to 0 when never set.
            if (this.Type == null)
            {
                ScriptLogger.Log("Type must be specified, like IN_ColorizerStopType()");
                return null;
            }

            return new SetColorizerStopCommand(
                CurrentFacade,
                 this.Parents.Select(p => p.Object.GetToy()).ToList(),
                this.Type.ParseEnum<ColorizerStopType>(),
                this.NewValue);
        }

        protected override void OnSetThisFromCommand(SetColorizerStopCommand cmd)
        {
            if (cmd == null) return;

            // A command with no toys leaves Parents null rather than an empty list.
            this.Parents = cmd.Toys?.Select(p => p.Wrap()).ToList();
            this.NewValue = cmd.NewValue;
            // Produces the enum's name, the same form that the autocomplete lists and that the
            // parse reads back.
            this.Type = cmd.StopType.ToString();
        }

        /// <summary>
        /// Offers completions only for the Type property. Each ColorizerStopType name becomes the
        /// value, and its description is the pieces from SplitTitleCase joined with single spaces.
        /// </summary>
        [AutoComplete]
        public static AutoCompleteItems Helper(string propertyName)
        {
            if (propertyName == nameof(Type))
            {
                var autoCompleteNames = new AutoCompleteItem(typeof(string));
                autoCompleteNames.AddRange(
                    Enum.GetNames(typeof(ColorizerStopType)).Select(b => new ValueDetail
                    {
                        Value = b,
                        Description = string.Join(
                            " ", b.SplitTitleCase())
                    }));

                return new AutoCompleteItems { autoCompleteNames };
            }

            // Any other property gets no completions.
            return null;
        }
    }
}
