/*
 * A scripting command that moves the main graphics pane to the preset view named by ViewName,
 * animated if Animate is set. It also offers the PresetView names as auto-complete values for that
 * input.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Graphics;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Settings;
using System.Linq;
using GARSALIA.GraphicsPanes;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;

namespace IN_UserScripts.Actions
{
	/// <summary>Set a desired Preset View.</summary>
	[ExposeToScripting(Description = "Set a desired Preset View.")]
	public class IN_SetPresetView: Base.ScriptableCommand
	{
		[Run("Sets the Specified View.")]
		public override bool Run()
		{
			ExecutedSuccessfully = true;
			var view = ViewName.ParseEnum<PresetView>();
			var transform = default(NTransform);
			// When graphics are shown relative to the working frame, the view is oriented in that
			// frame; otherwise the default NTransform is passed.
			if (Facade.MainGraphicSettings.RelativeToWorkingFrame)
				transform = Facade.Building.Converter.WorkingFrame;
			Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.SetPresetView(view, Animate, transform);
			return true;
		}

		[AutoComplete]
		public static AutoCompleteItems Helper(string propertyName)
		{
			if (propertyName == "ViewName")
			{
				var item = new AutoCompleteItem(typeof(string));
				// Each PresetView name is offered as a value, described by the pieces
				// SplitTitleCase returns, joined with spaces.
				item.AddRange(Enum.GetNames(typeof(PresetView)).Select(b => new ValueDetail
				{
					Value = b,
					Description = string.Join(" ", b.SplitTitleCase())
				}));

				return new AutoCompleteItems { item };
			}

			return null;
		}

		[Input("String representation of the graphics viewpoint.")]
		public string ViewName { get; set; }

		[Input("Animate view transition?")]
		public bool Animate { get; set; }
	}
}
