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
	/// <summary>Set Graphics Display Mode.</summary>
	[ExposeToScripting(Description = "Set Graphics Display Mode.")]
	public class IN_SetGraphicsDisplayMode : Base.ScriptingCommandWithFacade<SetDisplayModeCommand>
	{
		#region Populate From Command / Create Command		

		public IN_GraphicsDisplayMode Mode { get; set; }

		[Input("String representation of the graphics display mode.")]
		public string GraphicsMode { get; set; }

		/// <summary>
		/// Called during Refresh and Command Generation to set properties of this object based on the command.
		/// This can be anything that returns true from IsModification (e.g. QueryTransform is information and set as well)
		/// </summary>
		protected override void OnSetThisFromCommand(SetDisplayModeCommand cmd)
		{
			if (cmd is null)
			{
				return;
			}
			// Read-back fills only the string, so a rebuilt action goes through the parse path
			// with the enum name.
			this.GraphicsMode = cmd.NewMode.ToString();
		}
		
		/// <summary>
		/// Called during Execute to create the command to execute.
		/// This command will be put onto the undo/redo stack using theFacade.UndoStack.
		/// See command pattern in GARSALIA for details.
		/// </summary>
		protected override SetDisplayModeCommand OnGetCommandFromThis()
		{
			// A typed Mode takes precedence over the GraphicsMode string; the string is parsed
			// only when Mode or its GraphicsMode is null.
			DisplayMode? displayMode = null;
			if(Mode?.GraphicsMode is not null)
				switch(Mode.GraphicsMode)
				{
					case IN_GraphicsDisplayMode.IN_GraphicsDisplayModeType.Wireframe:
						displayMode = DisplayMode.Wireframe;
						break;
					case IN_GraphicsDisplayMode.IN_GraphicsDisplayModeType.Technical:
						displayMode = DisplayMode.Technical;
						break;
					case IN_GraphicsDisplayMode.IN_GraphicsDisplayModeType.Artistic:
						displayMode = DisplayMode.Artistic;
						break;
					case IN_GraphicsDisplayMode.IN_GraphicsDisplayModeType.Pen:
						displayMode = DisplayMode.Pen;
						break;
					case IN_GraphicsDisplayMode.IN_GraphicsDisplayModeType.ShadedWithEdges:
						displayMode = DisplayMode.ShadedWithEdges;
						break;
				}
			// GraphicsMode must be a DisplayMode name when it is the fallback.
			return new SetDisplayModeCommand(this.Facade, displayMode ?? this.GraphicsMode.ParseEnum<DisplayMode>(), this.Facade.MainGraphicsViewModel.GraphicsPaneViewModel);
		}

		[AutoComplete]
		public static AutoCompleteItems Helper(string propertyName)
		{
			if (propertyName == "GraphicsMode")
			{
				var item = new AutoCompleteItem(typeof(string));
				// Suggestions are the raw DisplayMode names, with descriptions split on capitals,
				// for example "ShadedWithEdges" becomes "Shaded With Edges".
				item.AddRange(Enum.GetNames(typeof(DisplayMode)).Select(b => new ValueDetail
				{
					Value = b,
					Description = string.Join(" ", b.SplitTitleCase())
				}));

				return new AutoCompleteItems { item };
			}

			return null;
		}

		#endregion

		protected override void OnDispose()
		{
			// Mode is disposed here, so it must not be shared with another live action.
			this.Mode?.Dispose();
			base.OnDispose();
		}
	}
}
