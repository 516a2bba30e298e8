/*
 * Deletes a set of cubbies from the building as an undoable command, and offers a menu action that
 * runs it on the context cubbies. DoDelete syncs the building change queue, turns the deletion
 * mode into tracker settings and filters the requested cubbies into a DeletionTracker. It then
 * clones the affected view models, runs a nested preparation command and has the building perform
 * the deletion. Undo hands the clones back to the facade, asks the building to undo with the same
 * tracker, then undoes the nested command. Do, Redo, Undo and OnDispose share the tracker, the
 * removed sets and the cloned view model map.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.Reports;
using UI.Injection;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.Commands
{
	public class DeleteCommand : CommandBase
	{
		private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("DeleteCommand");

		/// <summary>
		/// Created anew on each DoDelete that gets past the nothing-to-delete check; Undo reverses
		/// it after the building has been restored.
		/// </summary>
		private PrepareViewModelsForDeletion _prepareViewModelsForDeletion;
		/// <summary>
		/// Set to false when the first run finds nothing to delete, so Undoable reports false for
		/// that run.
		/// </summary>
		private bool _canUndo = true;
		/// <summary>
		/// Result of FilterCubbiesForDelete; PerformDeletion and UndoDeletion both receive this
		/// same instance.
		/// </summary>
		private DeletionTracker _deletionTracker;

		/// <summary>
		/// Keys are the deleted cubbies and toys; values are binary clones of their view models,
		/// taken before deletion. Undo hands them to the facade's fossilized lookup, and OnDispose
		/// disposes the keys that are still disconnected.
		/// </summary>
		private readonly Dictionary<Thing, IExposeToy> _viewModelsDeleted = new Dictionary<Thing, IExposeToy>();
		private readonly HashSet<Toy> _removedToys = new HashSet<Toy>();
		private readonly HashSet<Cubby> _removedCubbies = new HashSet<Cubby>();

		/// <summary>
		/// The setter ignores assignments, so the description always reads the localized Delete
		/// string.
		/// </summary>
		public sealed override string Description { get => UI.Localization.Strings.Delete; set { } }
		public override string IconResource => "TrashCanIcon";
		/// <summary>
		/// When true, DoDelete overrides the mode's measurement deletion setting with
		/// SwapTargetToPoint.
		/// </summary>
		public bool SwapTargetsToPointToysOnDelete { get; set; }
		public DeletionMode DeletionMode { get; }
		public List<Cubby> CubbiesToDelete { get; }
		protected override bool Undoable => this._canUndo;

		public DeleteCommand(IFacade facade, IEnumerable<Cubby> toDelete, DeletionMode deletionMode = DeletionMode.Default) : base(facade)
		{
			this.DeletionMode = deletionMode;

			if (toDelete == null)
			{
				throw new ArgumentNullException();
			}

			// Null entries are dropped and the rest copied into a list, so later changes to the
			// caller's sequence do not reach the command.
			this.CubbiesToDelete = toDelete.Where(c => c != null).ToList();
		}

		public override async Task Do()
		{
			await DoDelete( false );
		}

		public override async Task Undo()
		{
			await Facade.DemandDirtSweep();
			await Facade.WaitForBuildingChangeQueueToCatchUp();
			// Cleared before UndoDeletion so that afterwards it holds only entries from this undo
			// that were not restored, which are logged as an error.
			Facade.ViewModelsAwaitingRestore.Clear();
			Facade.AddViewModelsToFossilizedLookup( _viewModelsDeleted );

			Building building = Facade.Building;
			building.UndoDeletion( _deletionTracker );

			await Facade.WaitForBuildingChangeQueueToCatchUp();
			if ( Facade.ViewModelsAwaitingRestore.Count > 0 )
			{
				string s = string.Join(Environment.NewLine, Facade.ViewModelsAwaitingRestore.Select(c => "-" + c.Key?.ToString()));
				logger.Error( $"{Facade.ViewModelsAwaitingRestore.Count} view models were not restored:\n{s}\n" );
			}

			// The nested preparation is undone only after the building and its view models are
			// back.
			await _prepareViewModelsForDeletion.Undo();

			UpdateMeasurementCounts();

			await Facade.DemandDirtSweep();
			await Facade.WaitForBuildingChangeQueueToCatchUp();
		}

		public override async Task Redo()
		{
			await DoDelete( true );
		}

		/// <summary>
		/// Publishes a warning toast only when the filter blocked something; the body lists one
		/// localized line per blocked kind.
		/// </summary>
		private void ToastDeletionInfo( DeletionFilterInfo info )
		{
			if ( info.WasAnythingBlocked )
			{
				var toast = new ExclamationShowToastPayload( info.ToString(), ToastSeverity.Warning )
				{ ToastTitle = UI.Localization.Strings.SomeItemsCouldNotBeDeleted };

				GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish( toast );
			}
		}

		/// <summary>
		/// The tracker is rebuilt on every call, including redo, because the building may have
		/// changed since the last run.
		/// </summary>
		private async Task DoDelete(bool redoing)
		{
			using (new TimeObserver("Waiting for BCH to catch up 1"))
			{ 
				await this.Facade.DemandDirtSweep();		// add new measured points to deviation toys
				await Facade.WaitForBuildingChangeQueueToCatchUp();
			}

			var deletionSettings = GetDeletionSettingsForMode(this.DeletionMode);
			if (this.SwapTargetsToPointToysOnDelete)
			{
				deletionSettings.measDeletionMode = DeletionTrackerMetrologyBuildingSettings.MeasurementDeletionMode.SwapTargetToPoint;
			}
			_deletionTracker = FilterCubbiesForDelete(this.Facade, this.CubbiesToDelete, deletionSettings, out DeletionFilterInfo deletionFilterInfo);
			// Only on the first run does an empty request, or one with nothing left after
			// filtering, end the command as not undoable after the toast. Redo skips this check,
			// because a first run that got this far had something to delete.
			if ( !redoing && (this.CubbiesToDelete.Any() == false || _deletionTracker.IsAnythingToBeDeleted() == false) )
			{ 
				_canUndo = false;
				ToastDeletionInfo( deletionFilterInfo);
				return;
			}

			using (new TimeObserver("DrawingManager - cubbies will be deleted"))
			{ 
				var drawingManager = GarsaliaLightVmBase.Injector.GetInstance<IDrawingManager>();
				drawingManager?.CubbiesWillBeDeleted(this.CubbiesToDelete);
			}

			// Cleared so that a redo does not add onto the sets from the previous run.
			_removedToys.Clear();
			_removedCubbies.Clear();

			var timLookAtDeletedCubbiesAnToys = Stopwatch.StartNew();

			foreach ( var x in _deletionTracker.deletedItems )
			{
				switch ( x )
				{
					case DeletedToyInfo dti:
					{
						_removedToys.Add( dti.removedToy );
						break;
					}
					case DeletedCubbyInfo dci:
					{
						_removedCubbies.Add( dci.removedCubby );
						break;
					}
					// A swapped toy counts as removed, because its original toy leaves the
					// building and its view model must be kept.
					case SwappedToyInfo sti:
					{
						_removedToys.Add( sti.originalToy );
						break;
					}
				}
			}

			_viewModelsDeleted.Clear();

			// Only cubbies with a view model are kept, and the clone is taken now, while the view
			// model still reflects the undeleted state.
			var cubbyViewModels = _removedCubbies
				.Select(cubby => new { cubby, vm = Facade.ViewModelForCubby(cubby) })
				.Where( a => a.vm != null )
				.Select( a => new{Cubby = (Thing)a.cubby, VM = (IExposeToy)BinarySerializationHelper.GetClone( a.vm ), mine = a.vm} )
				.ToList();

			_viewModelsDeleted.AddRange( cubbyViewModels.ToDictionary( i => i.Cubby, i => i.VM ) );

			var toyViewModels = _removedToys
				.Select(toy => new { toy, vm = Facade.ViewModelForToy(toy) })
				.Where(a => a.vm != null)
				.Select(a => new { Toy = (Thing)a.toy, VM = (IExposeToy)BinarySerializationHelper.GetClone(a.vm), mine = a.vm })
				.ToList();

			_viewModelsDeleted.AddRange( toyViewModels.ToDictionary( i => i.Toy, i => i.VM ) );

			logger.Debug($"Took {timLookAtDeletedCubbiesAnToys.ElapsedMilliseconds} ms to organize the deletion data");

			// The preparation command receives only the cubbies and toys that had view models.
			_prepareViewModelsForDeletion = new PrepareViewModelsForDeletion(
				this.Facade,
				new HashSet<Cubby>(cubbyViewModels.Select(c => c.Cubby).OfType<Cubby>()),
				new HashSet<Toy>(toyViewModels.Select(t => t.Toy).OfType<Toy>()));
		
			using (new TimeObserver("Prepare system for deletion (panels, proj planes, etc.)"))
			{ 
				await this.DoNestedCommand(this._prepareViewModelsForDeletion);
			}

			Building building = this.Facade.Building;
			// The building deletes only after the preparation command has run.
			building.PerformDeletion( _deletionTracker );

			UpdateMeasurementCounts();

			using (new TimeObserver("Waiting for BCH to catch up 2"))
			{ 
				await Facade.WaitForBuildingChangeQueueToCatchUp();
			}
			// Removing the cubbies from the selection manager removes the measurements ("cubbies") from the view models.  This is the last step, and 
			// then the command will be finished.  The view models will remain intact and alive so that the matrix math will provide the same results
			// before or after deletion.
			IEnumerable<Cubby> cubbiesToRemoveFromSelection = Facade.SelectionManager.SelectedCubbies.Where(c => c.GetBuilding() == null);
			// A selected cubby whose GetBuilding returns null is one that the deletion just
			// detached.
			await Facade.SelectionManager.RemoveFromSelection(cubbiesToRemoveFromSelection.Select(c => (IDataTreeNode)Facade.ViewModelForCubby(c)).ToList(), SelectionSource.Software);

			// The toast is shown on the first run only, so redo does not repeat it.
			if ( !redoing ) ToastDeletionInfo( deletionFilterInfo );

			using (new TimeObserver("Waiting for BCH to catch up 3"))
			{
				await Facade.DemandDirtSweep();		// add new measured points to deviation toys
				await Facade.WaitForBuildingChangeQueueToCatchUp();
			}
		}

		/// <summary>
		/// Notifies the instrument manager that the parents of the removed cubbies changed
		/// contents. Both DoDelete and Undo call it after the building changes.
		/// </summary>
		private void UpdateMeasurementCounts()
		{
			Facade.InstManager.OnContainerContentsChanged( _removedCubbies.Select( c => c.Parent ) );
		}

	    /// <summary>
	    /// Only disconnected keys are disposed, meaning things still deleted when the command is
	    /// discarded. Things restored by Undo are connected again and left alone.
	    /// </summary>
	    protected override void OnDispose()
	    {
	        base.OnDispose();
	        foreach ( Thing thatWasDeleted in _viewModelsDeleted.Keys.Where(t => t.IsDisconnected()) )
	        {
	            thatWasDeleted.Dispose();
	        }
	        _viewModelsDeleted.Clear();
	    }

		/// <summary>
		/// Maps the mode to holder-removal flags. DeleteInstance removes no other holders, Default
		/// removes them all only when the first holder is removed, and DeleteAll removes them all
		/// when any holder is removed and also clears the output block. For example, removing the
		/// first holder of a toy under Default removes its other holders too, while removing a
		/// later holder does not.
		/// </summary>
		public static DeletionTrackerMetrologyBuildingSettings GetDeletionSettingsForMode(DeletionMode mode)
		{
			DeletionTrackerMetrologyBuildingSettings deletionSettings = new DeletionTrackerMetrologyBuildingSettings();

			switch (mode)
			{
				case DeletionMode.DeleteInstance:
					deletionSettings.deleteAllHoldersIfFirstCubbyRemoved = false;
				    deletionSettings.deleteAllHoldersIfAnyCubbyRemoved = false;
				    deletionSettings.deleteAllHoldersOfIComputableOutput = true;
					break;
				case DeletionMode.DeleteAll:
					deletionSettings.deleteAllHoldersIfFirstCubbyRemoved = true;
                    deletionSettings.deleteAllHoldersIfAnyCubbyRemoved = true;
                    deletionSettings.deleteAllHoldersOfIComputableOutput = true;
					deletionSettings.blockDeletionOfIComputableOutputsInInputList = false;
					break;
				default:
					deletionSettings.deleteAllHoldersIfFirstCubbyRemoved = true;
                    deletionSettings.deleteAllHoldersIfAnyCubbyRemoved = false;
					deletionSettings.deleteAllHoldersOfIComputableOutput = true;
					break;
			}

			return deletionSettings;
		}

		/// <summary>
		/// Collects the reasons for skipping cubbies, filled in by FilterCubbiesForDelete and its
		/// pruning step.
		/// </summary>
		public class DeletionFilterInfo
		{
			public bool BlockedMasterWorldFrame = false;
			public bool BlockedMasterOutput = false;
			public bool BlockedAnnotationContentRegion = false;
			public bool BlockedMasterInput = false;

			public bool WasAnythingBlocked => BlockedMasterWorldFrame || BlockedMasterOutput || BlockedAnnotationContentRegion || BlockedMasterInput;

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				if ( this.BlockedMasterWorldFrame )
				{
					sb.AppendLine( Localization.Strings.The_World_Frame_cannot_be_deleted_ );
				}
				if ( this.BlockedMasterInput )
				{
					sb.AppendLine( Localization.Strings.Input_buckets_cannot_be_deleted_ );
				}
				if ( this.BlockedAnnotationContentRegion )
				{
					sb.AppendLine( Localization.Strings.Content_regions_on_reports_cannot_be_deleted );
				}
				if ( this.BlockedMasterOutput )
				{
					sb.AppendLine( Localization.Strings.Outputs_cannot_be_deleted );
				}

				// Trim drops the trailing newline left by the last AppendLine.
				return sb.ToString().Trim();
			}
		}

		/// <summary>
		/// Filters in three passes. It first drops detached, toy-less and protected first-holder
		/// cubbies, then prunes ancestors of the world frame. The last pass drops nested and
		/// blocked cubbies, and the building's PrepareToDelete builds the tracker from what
		/// remains.
		/// </summary>
		public static DeletionTracker FilterCubbiesForDelete(IFacade facade, List<Cubby> proposedCubbiesToDelete, DeletionTrackerSettings deletionSettings, out DeletionFilterInfo info)
		{
			List<Cubby> pass1Cubbies = new List<Cubby>();
			info = new DeletionFilterInfo();

			// don't allow : master world frame
			//		   proj planes & tools ... they don't get listed.  ok.
			//		   cable paths & notes subfolder
			//		   panels ... not yet listed. ok.
			//		   polygons ... not yet listed. ok.

			foreach ( Cubby cubby in proposedCubbiesToDelete )
			{
				// Cubbies already out of the building, or with no toy, are skipped without setting
				// any flag.
				if ( cubby.GetBuilding() == null )
				{
					continue;
				}
				Toy myToy = cubby.GetToy();
				if ( myToy == null )
				{
					continue;
				}

				// First holders of the root or a PlayList are skipped silently; only the world
				// frame case is reported.
				if ( cubby.AmIFirstHolderOfToy() )										// block master worldframe
				{
					if ( myToy is WorldFrameToy )
					{
						info.BlockedMasterWorldFrame = true;
						continue;
					}
					else if ( myToy is RootToy || myToy is PlayList )					// block root, cable paths & subfolders
					{																	// polygons are never directly
						continue;														// listed - only their holding folders are.
					}
				}

				pass1Cubbies.Add( cubby );
			}

			// The list is pruned in place, so the returned list is the same instance as
			// pass1Cubbies.
			var pass2Cubbies0 = PruneMasterAncestorsOfMasterWorldFrame( facade, pass1Cubbies, ref info );

			var pass2Cubbies = pass2Cubbies0.ToList();									// we need to work with a duplicate

			List<Cubby> final = new List<Cubby>();

			foreach ( Cubby cubby in pass2Cubbies )
			{
				// Cubbies that are not first holders skip every check below and are always kept.
				if ( cubby.AmIFirstHolderOfToy() )
				{
					// A first holder with any ancestor also in the list is dropped, since deleting
					// the ancestor covers it. If a folder and its child are both requested, only
					// the folder is kept.
					List<Cubby> pathWithoutMe = cubby.GetPathAsCubbies(); pathWithoutMe.Remove(cubby);

					if ( pathWithoutMe.Any(c => pass2Cubbies.Contains(c)) )
					{
						continue;
					}

					Toy holderToy = cubby.GetToy();
					// Input buckets are protected, except point group measurement cycles.
					if ( holderToy is InputBucket && (holderToy is PointGroupMeasurementCycle) == false )
					{
						info.BlockedMasterInput = true;
						continue;
					}

                    if ( holderToy is DrawingAnnotation acreg && acreg.AnnotationType == (int)AnnotationType.ContentRegion )
                    {
                        info.BlockedAnnotationContentRegion = true;
                        continue;
                    }

					// The output check is skipped for replicas under a Node and for callouts, and
					// DeleteAll turns it off.
					if (deletionSettings.blockDeletionOfIComputableOutputsInInputList)
					{
						if ( !(holderToy is Node) || cubby.ChildTag != NodeNames.Replicas )
						{
							if ( !(holderToy is CalloutToy) )
							{
								bool isOutput = false;
								IComputable whoComputesMe = holderToy.GetIComputableThatOutputsMe();
								// For a cross section analysis, its outputs are blocked, but
								// constructions and children tagged as the input cut bucket may
								// still be removed.
								if ( whoComputesMe is CrossSectionAnalysis )
								{
									// This was the primary use case for this filter location.  We are not going to allow users to remove
									// cross section contributors from their inputs, although they can remove any other type of contributor.
									if (holderToy is Construction == false && cubby.ChildTag != (int)SpecialChildrenId.InputCutBucket)
									{
										isOutput = true;
									}
								}
								else if (whoComputesMe != null)
								{
									isOutput = true;
								}

								if (isOutput)
								{
									info.BlockedMasterOutput = true;
									continue;
								}
							}
						}
					}
				}

				final.Add( cubby );
			}

			// The block option is turned off because this method has already applied it. Any
			// cubbies the building still blocks are reported as BlockedMasterOutput.
			DeletionTrackerSettings settingsWithoutBlockOption = 
				new DeletionTrackerSettings(deletionSettings)
				{
					blockDeletionOfIComputableOutputsInInputList = false
				};

			DeletionTracker deletionTracker = facade.Building.PrepareToDelete( settingsWithoutBlockOption, final );

			if ( deletionTracker.cubbiesWhereDeletionWasBlocked.Any() )
			{
				info.BlockedMasterOutput = true;
			}

			return deletionTracker;
		}

		/// <summary>
		/// Walks each path from the world frame's first holder to the root, scanning from the end
		/// of the path backward. While the path's cubbies are first holders it removes any that
		/// were requested and sets the world frame flag, stopping at the first cubby that is not a
		/// first holder. First throws if the building holds no WorldFrameToy.
		/// </summary>
		private static List<Cubby> PruneMasterAncestorsOfMasterWorldFrame( IFacade facade, List<Cubby> proposedCubbiesToDelete, 
			ref DeletionFilterInfo info)
		{
			// The old settings blocked removal of cubbies that were not first cubbies, but only in the inputlist.
			// For example, the master, but not the master's child.  However, this was blocking removal of a top-level
			// input node, which was undesirable.  We are going to prevent the top level node, which includes the "master" node
			// and other additive blocks, from being removed, but we want to allow removal of other hierarchical folders of
			// the inputlist.  This pruning formula has been designed to deal with this specific use case.
			List<List<Thing>> allPaths = facade.Building.Root.GetSpecificDescendentToys<WorldFrameToy>().First().GetFirstHolderOfMe().GetAllPathsToRoot().ToList();
			foreach ( List<Thing> t in allPaths )
			{
				for ( int i = t.Count - 1; i >= 0; i-- )
				{
                    Cubby  cubby = t[i] as Cubby;
                    if ( cubby.AmIFirstHolderOfToy() == false )
					{
                        break;
					}
                    if ( proposedCubbiesToDelete.Contains( cubby ) )
					{
						info.BlockedMasterWorldFrame = true;
                        proposedCubbiesToDelete.Remove( cubby );
					}
				}
			}
			return proposedCubbiesToDelete;
		}

	}

	/// <summary>
	/// Menu entry bound to the Delete key that runs a DeleteCommand in the default mode on the
	/// context cubbies.
	/// </summary>
	public class DeleteSelectedObjectsUserAction : UserAction, IMenuUserAction
	{
		public DeleteSelectedObjectsUserAction(IFacade facade) : base(facade)
		{ }

		public override string MenuTitle => Localization.Strings.Delete;
		public override string InputGestureText => Localization.Strings.Key_Delete;
		public override int Priority => 140;

		protected override async Task OnExecute()
		{
			// The context is read again at execution time, since it may differ from when
			// OnCanExecute ran.
			if (CanWeDelete( out var cubbiesToDelete ) == false)
			{
				return;
			}

			DeleteCommand command = new DeleteCommand( this.Facade, cubbiesToDelete );

			await command.Run();
		}

		protected override bool OnCanExecute()
		{
			return CanWeDelete(out _);
		}

		/// <summary>
		/// Succeeds when ContextCubbies holds at least one cubby, and hands that same list back to
		/// the caller.
		/// </summary>
		private bool CanWeDelete( out List<Cubby> cubbiesToDelete )
		{
			cubbiesToDelete = ContextCubbies;
			return cubbiesToDelete.Any();
		}
	}
}
