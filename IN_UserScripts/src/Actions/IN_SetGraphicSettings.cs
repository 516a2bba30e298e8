/*
 * A scripting command that copies the flag and mode values held by an IN_GraphicSettings input
 * onto a live graphic settings object. Run returns false when no input is given. When the input
 * carries no target settings object, the input is first bound to the current facade's main graphic
 * settings, so later runs with the same input write to that same object.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Graphics;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels;
using UI.Settings;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Actions.Base;
using GARSALIA.Geometry;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Actions
{
	/// <summary>Set Graphic Settings.</summary>
	[ExposeToScripting(Description = "Set Graphic Settings.")]
	public class IN_SetGraphicSettings : ScriptableCommand
	{
		[Input("The settings.")]
		public IN_GraphicSettings Settings { get; set; }

		[Run("Push the graphic settings to the applicaton")]
		public override bool Run()
		{
			if (Settings is null)
				return false;
			if (Settings.GraphicSettings is null)
				Settings.GraphicSettings = ScriptableObject.CurrentFacade.MainGraphicSettings;
			// Each assignment copies one value, but the names differ: ShowAxisTriad takes
			// TriadVisible, and the two modes come from GraphicDisplayMode and
			// GraphicProjectionMode.
			Settings.GraphicSettings.EyeDomeLightingEnabled = Settings.EyeDomeLighting;
			Settings.GraphicSettings.ShowProbes = Settings.ShowProbes;
			Settings.GraphicSettings.ShowFpsMeter = Settings.ShowFpsMeter;
			Settings.GraphicSettings.AutoArrangeCallouts = Settings.AutoArrangeCallouts;
			Settings.GraphicSettings.DrawNormals = Settings.DrawNormals;
			Settings.GraphicSettings.DrawPointLabels = Settings.DrawPointLabels;
			Settings.GraphicSettings.RelativeToWorkingFrame = Settings.RelativeToWorkingFrame;
			Settings.GraphicSettings.ShowAxisTriad = Settings.TriadVisible;
			Settings.GraphicSettings.DisplayMode = Settings.GraphicDisplayMode;
			Settings.GraphicSettings.ProjectionMode = Settings.GraphicProjectionMode;
			return true;
		}
	}
}
