/*
 * Applies one CAD face operation, fixed at construction, to faces the user picks: reversing them,
 * deleting them, or copying them into a new CAD toy. The operation sets both the prompt text and
 * the command that OnSelected runs. The step accepts several faces per selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Data.Framework;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
	public class FaceOperationStep : SelectionStep
	{
		#region Constructor

		private readonly CadFaceOperation _faceOperation;
			
		public FaceOperationStep( CadFaceOperation faceOperation ) : base( () => GetPromptText( faceOperation ) )
		{
			_faceOperation = faceOperation;
		}

		#endregion Constructor

		#region Interface implementation
		
		public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CADComponent;

		public override SelectionModeFeatures MouseOverSelectionFeatures
		{
			get
			{
				// Hover and click use the same settings: geometry extraction and slot search are
				// on, and point selection is off.
				var selectionFeatures = base.MouseOverSelectionFeatures;
				selectionFeatures.GeomExtract = true;
				selectionFeatures.GeomExtractSlotSearch = true;
				selectionFeatures.PointSelection = false;
				return selectionFeatures;
			}
		}

		public override SelectionModeFeatures MouseClickSelectionFeatures
		{
			get
			{
				var selectionFeatures = base.MouseClickSelectionFeatures;
				selectionFeatures.GeomExtract = true;
				selectionFeatures.GeomExtractSlotSearch = true;
				selectionFeatures.PointSelection = false;
				return selectionFeatures;
			}
		}

		public override bool AllowMultipleSelection => true;

		protected override IPromptStep OnMakeCopy() => new FaceOperationStep( _faceOperation );

		/// <summary>
		/// Only CAD sub-entities of type Face can be selected.
		/// </summary>
		protected override bool IsSelectable( CadComponentSelection cadSelection ) => cadSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity == CADModelEntity.EntityType.Face;

		protected override async Task<IEnumerable<IPromptStep>> OnSelected( List<object> selectedObjects, SelectionSource selectionSource )
		{
			// The command receives the component info of each pick. This Select is deferred, so
			// the sequence is enumerated only when it is read, not here.
			var selections = selectedObjects.Cast<CadComponentSelection>().Select( c => c.ComponentInfo );
			
			ICommandBase cmd = null;

			// Each operation maps to one command, which is awaited before the step returns.
			switch ( _faceOperation )
			{
				case CadFaceOperation.Reverse:
					cmd = new ReverseCadFaces( Facade, selections );
					break;
				case CadFaceOperation.Remove:
					cmd = new DeleteCadFacesCommand( Facade, selections );
					break;
				case CadFaceOperation.CopyToNewCad:
					cmd = new CreateCadToyFromFacesCommand( Facade, selections );
					break;
			}

			await cmd.Run();

			return null;
		}

		private static string GetPromptText( CadFaceOperation operation )
		{
			// The prompt text is chosen from the same operation value that picks the command in
			// OnSelected.
			switch ( operation )
			{
				case CadFaceOperation.CopyToNewCad: return Strings.CopyCadFacesPrompt;
				case CadFaceOperation.Remove: return Strings.SelectCadFacesToDeletePrompt;
				case CadFaceOperation.Reverse: return Strings.SelectCadFacesToReversePrompt;
				default: return "";
			}
		}
		#endregion Interface implementation
	}
}
