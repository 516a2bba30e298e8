using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using UI.Settings;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;

namespace IN_UserScripts.Actions
{
	/// <summary>Set Graphics Projection Mode.</summary>
	[ExposeToScripting(Description = "Set Graphics Projection Mode.")]
	public class IN_SetGraphicsProjectionMode : Base.ScriptingCommandWithFacade<SetGraphicProjectionModeCommand>
	{
		#region Populate From Command / Create Command

		public IN_GraphicsProjectionMode Mode { get; set; }

		[Input("String representation of the projection mode.")]
		public string ProjectionMode { get; set; }

		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetGraphicProjectionModeCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}
			// Read-back stores the enum name, so the rebuilt action always uses the parse path.
			this.ProjectionMode = cmd.NewMode.ToString();
		}

		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetGraphicProjectionModeCommand OnGetCommandFromThis()
		{
			// As for display mode, a typed Mode overrides the ProjectionMode string, which is
			// parsed only when Mode or its ProjectionMode is null.
			Projection? projectionMode = null;
			if (Mode?.ProjectionMode is not null)
				switch (Mode.ProjectionMode)
				{
					case IN_GraphicsProjectionMode.IN_GraphicsProjectionModeType.Ortho:
						projectionMode = Projection.Ortho;
						break;
					case IN_GraphicsProjectionMode.IN_GraphicsProjectionModeType.Perspective:
						projectionMode = Projection.Perspective;
						break;
				}
			// The fallback string must be a Projection name such as "Ortho" or "Perspective".
			return new SetGraphicProjectionModeCommand(this.Facade, projectionMode ?? this.ProjectionMode.ParseEnum<Projection>(), this.Facade.MainGraphicsViewModel.GraphicsPaneViewModel);
		}
		#endregion

		[AutoComplete]
		public static AutoCompleteItems Helper(string propertyName)
		{
			if (propertyName == "ProjectionMode")
			{
				var item = new AutoCompleteItem(typeof(string));
				// Suggestions list every Projection name, with descriptions split on capitals.
				item.AddRange(Enum.GetNames(typeof(Projection)).Select(b => new ValueDetail
				{
					Value = b,
					Description = string.Join(" ", b.SplitTitleCase())
				}));

				return new AutoCompleteItems { item };
			}

			return null;
		}
	}
}
