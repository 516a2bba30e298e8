/*
 * Lets a script set both the stop type and the data type of a stop value on one colorizer. Both
 * travel as strings, parsed into ColorizerStopType and StopValDataType when building a command and
 * turned back into names when reading one. Building checks Type, then DataType, then Colorizer,
 * and logs only the first one missing. Under unit tests a missing input still yields a placeholder
 * command with a null bindable and default enum values, while normal runs get null. A static
 * helper lists the enum names for both string properties.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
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
    [ExposeToScripting(Description = "Set the stop type and stop value for a given colorizer")]
    public class IN_SetColorizerStopAndValue : ScriptingCommandWithFacade<SetStopTypeAndStopValCommand>
    {
        /// <summary>
        /// The colorizer to edit.
        /// </summary>
        [Input("The colorizer object to edit.")]
        public IN_Colorizer Colorizer { get; set; }

        [Input("The stop type.")]
        public string Type { get; set; }

        [Input("The stop value data type.")]
        public string DataType { get; set; }

        protected override SetStopTypeAndStopValCommand OnGetCommandFromThis()
        {
            if (this.Type == null)
            {
                ScriptLogger.Log("Type must be specified, like IN_ColorizerStopType()");
                // Under a unit test a command object still comes back, with a null bindable and
                // default enums. Outside tests the result is null.
                return Globals.InUnitTest
                    ? new SetStopTypeAndStopValCommand(this.Facade, null, default(ColorizerStopType), default(StopValDataType))
                    : null;
            }

            // Checked only once Type is present, so a script missing both inputs logs only the
            // Type message.
            if (this.DataType == null)
            {
                ScriptLogger.Log("DataType must be specified, like IN_ColorizerStopValueType()");
                return Globals.InUnitTest
                    ? new SetStopTypeAndStopValCommand(this.Facade, null, default(ColorizerStopType), default(StopValDataType))
                    : null;
            }

            // Checked last, so a script missing all three inputs sees only the Type message.
            if (this.Colorizer == null)
            {
                ScriptLogger.Log("Colorizer must be specified");
                return Globals.InUnitTest
                    ? new SetStopTypeAndStopValCommand(this.Facade, null, default(ColorizerStopType), default(StopValDataType))
                    : null;
            }

            return new SetStopTypeAndStopValCommand(
                CurrentFacade,
                (IColorizerBindable)this.Colorizer.Object,
                this.Type.ParseEnum<ColorizerStopType>(),
                this.DataType.ParseEnum<StopValDataType>());
        }

        protected override void OnSetThisFromCommand(SetStopTypeAndStopValCommand cmd)
        {
            if (cmd == null) return;

            // Always builds a new wrapper around the command's bindable, even when that bindable
            // is null.
            Colorizer = new IN_Colorizer(cmd.Bindable);
            Type = cmd.StopType.ToString();
            // NewValType is turned into its name so that it parses back through StopValDataType
            // when a command is built again.
            DataType = cmd.NewValType.ToString();
        }

        /// <summary>
        /// Gives completions for Type from ColorizerStopType and for DataType from StopValDataType.
        /// Each name becomes the value, and its description is the pieces from SplitTitleCase
        /// joined with spaces. Other properties get null.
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

            if (propertyName == nameof(DataType))
            {
                var autoCompleteNames = new AutoCompleteItem(typeof(string));
                autoCompleteNames.AddRange(
                    Enum.GetNames(typeof(StopValDataType)).Select(b => new ValueDetail
                    {
                        Value = b,
                        Description = string.Join(
                            " ", b.SplitTitleCase())
                    }));

                return new AutoCompleteItems { autoCompleteNames };
            }

            return null;
        }
    }
}
