/*
 * Lets a script set the style of the colorizers on one or more owners, by name. Building a command
 * parses NewStyle case-insensitively into ColorizerStyleType, runs it through the style factory,
 * and passes the resulting StyleType on. An unset NewStyle falls back to Continuous. Reading a
 * command copies the wrapped parent toys and the style type's name back into the properties.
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
    [ExposeToScripting(Description = "Set the style for a given colorizer")]
    public class IN_SetColorizerStyle : ScriptingCommandWithFacade<SetColorizerStyleCommand>
    {
        /// <summary>
        /// Colorizer owner(s)
        /// </summary>
        [Input("Colorizer owner(s).")]
        public List<IN_Data> Parents { get; set; }

        /// <summary>
        /// The name of the new style
        /// </summary>
        [Input("The name of the style to be applied [ Continuous, " +
            "TolerancedGoNoGo, TolerancedContinuous, GoNoGoWithWarning, " +
            "Discrete8, Discrete16, Discrete32")]
        public string NewStyle { get; set; }

        protected override SetColorizerStyleCommand OnGetCommandFromThis()
        {
            // Stays null when NewStyle is unset, which makes the fallback below apply.
            ColorizerStyle style = null;
            if (this.NewStyle != null)
            {
                // Because ignoreCase is true, "continuous" and "Continuous" resolve alike. A name
                // that matches no member makes Enum.Parse throw ArgumentException.
                style = ColorizerStyleFactory.GetStyleFromStyleType((ColorizerStyleType)Enum.Parse(typeof(ColorizerStyleType), this.NewStyle, ignoreCase: true));
            }

            return new SetColorizerStyleCommand(
                CurrentFacade, 
                this.Parents?.Select(p => p.Object.GetToy()).ToList(),
                style?.StyleType ?? ColorizerStyleType.Continuous);
        }

        protected override void OnSetThisFromCommand(SetColorizerStyleCommand cmd)
        {
            if (cmd == null) return;

            // A command with no parent toys leaves Parents null. The style name is written back in
            // the same form that the parse accepts.
            this.Parents = cmd.ParentToys?.Select(p => p.Wrap()).ToList();
            this.NewStyle = cmd.NewStyleType.ToString();
        }
    }
}
