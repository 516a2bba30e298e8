/*
 * View model for a point group toy, exposing a color editor, a point count and an input-bucket
 * prompt in the property panel, and collecting the graphics items the group affects. While a color
 * palette is open, a drag previews each color by writing it straight onto the toy and redrawing
 * child points. A command is issued only when the drag ends or when a change happens outside a
 * drag, after the original color is put back first. The default-color flag is serialized under its
 * own key, and GraphicItemsIAffect merges base results with those of the child view models under a
 * recursion guard.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Localization;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;
using ColorValue = UI.BusinessLogic.DisplayProperties.ColorValue;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class PointGroupToyViewModel : MeasurementTargetViewModel<PointGroupToy>, IHaveInputBucketControl, IColorableToyViewModel
	{
		#region Props for Grouping
		[Container(Group.Points, Group.None, MappingConstants.DefaultPriority, Order = 50)]
		public ContainerDetail InputsGroup { get; } = new ContainerDetail {IsExpanded = false};
		#endregion

		/// <summary>
		/// Serialized as "UsingDefaultColor"; the UsingSpecialColor property reads and writes this
		/// same field.
		/// </summary>
		private bool _usingDefaultColor = true;

		public bool UsingSpecialColor
		{
			get => _usingDefaultColor;
			set => _usingDefaultColor = value;
		}

		protected PointGroupToyViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// When GetValue reports false, the flag falls back to true, matching the field
			// initializer.
			if (!info.GetValue("UsingDefaultColor", out bool value))
			{
				value = true;
			}

			_usingDefaultColor = value;
		}
		
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("UsingDefaultColor", _usingDefaultColor);
		}
		
		public PointGroupToyViewModel(PointGroupToy toy, IFacade facade) : base(toy, facade)
		{
		}

		public override string IconResource => "PointGroupIcon";


		#region Renderable stuff

		public override bool IsValid => Toy.Valid;
		#endregion

		#region IPropertyFiller

		[Property(Intersectable = true, Order = 10, PreferedTemplate = "ToyColorTemplate")]
		public ColorBindable ColorBindable
		{
			get
			{
				if (_colorBindable == null)
				{
					// These locals are captured by all palette and drag callbacks below and shared
					// within this one bindable instance.
					Color? originalColor = null;
					var inDrag = false;

					var colorValue = new ColorValue(false, () => Strings.Color, DisplayPropertyTooltip.None)
					{
						DataSource = () => Toy.ObjectColor,

						DragStarted = () => { inDrag = true; }
					};

					// This relies on PaletteOpened having stored originalColor. It restores the
					// pre-palette color so the returned command carries the change from
					// BuildingValue.
					colorValue.DragCompleted = () =>
					{
						Toy.ObjectColor = originalColor.Value;

						var result = new SetPointGroupColorCommand(Facade, Toy, colorValue.BuildingValue);

						inDrag = false;

						return result;
					};

					colorValue.OnUserChanged = () =>
					{
						// Outside a drag, the toy is restored when a palette session stored a
						// color, and a command is returned. During a drag, the preview color is
						// written directly, the building and child point graphics are refreshed,
						// and null is returned so no command runs.
						if (!inDrag)
						{
							if (originalColor != null)
							{
								Toy.ObjectColor = originalColor.Value;
							}

                            return new SetPointGroupColorCommand(Facade, Toy, colorValue.BuildingValue);
						}

						Toy.ObjectColor = colorValue.BuildingValue;

						// Child view models are cast to PointToyViewModel, and nulls are dropped
						// before the graphics update.
						var pointsToRefresh = Toy.GetDirectChildToys().OfType<PointToy>()
							.Select(childPt => (PointToyViewModel)Facade.ViewModelForToy(childPt)).Where(vm => vm != null).ToList();

						Facade.Building.OnToyCosmeticChange(Toy);

						Facade.RequestGraphicsUpdateForObjects(pointsToRefresh);

						return null;
					};

					colorValue.PaletteOpened = () =>
					{
						// Saves the color to restore later, forces the selected and highlighted
						// overrides to false and redraws everything; PaletteClosed sets them back
						// to null.
						originalColor = Toy.ObjectColor;

						var set = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.TranslatorSet;

						set.SelectedOverride = false;
						set.HighlightedOverride = false;

						Facade.RequestGraphicsUpdateForAllObjects();
					};

					colorValue.PaletteClosed = () =>
					{
						// Clearing the saved color keeps a later change outside a palette session
						// from restoring a stale value.
						originalColor = null;

						var set = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.TranslatorSet;

						set.SelectedOverride = null;
						set.HighlightedOverride = null;

						Facade.RequestGraphicsUpdateForAllObjects();
					};

					// The checkbox reads the field directly; a change goes through a command over
					// this single toy.
					var useDefault = new BoolValue(() => Strings.Use_Default, DisplayPropertyTooltip.None)
					{
						DataSource = () => _usingDefaultColor,

                        CommandWhenChanged = (val) => new SetPointGroupUseDefaultColorCommand(Facade, Toy.YieldList(), val)
					};
										
					_colorBindable = new ColorBindable(colorValue, useDefault);

					return _colorBindable;
				}

				return _colorBindable;
			}
		}

		private ColorBindable _colorBindable;

		[Property(Intersectable = true, Order = 12, PreferedTemplate = "TextEntryLabelLeft")]
		public IntValue PointCount => _pointCount ?? (_pointCount = new IntValue(() => Facade, () => Strings.Points, DisplayPropertyTooltip.None, true)
					{
						DataSource = () => Toy.GetSpecificChildToysAndDrillContainers<PointToy>().Count
					});

		private IntValue _pointCount;

		[Property(Group = Group.Points, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplate")]
		private PromptInputsWrapper Inputs => _inputs ?? (_inputs = GetPromptInputsWrapper(new List<Toy> { Toy }));

		public PromptInputsWrapper GetPromptInputsWrapper(List<Toy> toys)
		{
			// Every entry must be a PointGroupToy. For example, [group, point] gives 1 against 2
			// and throws.
			var pointGroups = toys.OfType<PointGroupToy>().ToList();

			if (pointGroups.Count != toys.Count)
			{
				throw new InvalidOperationException("Only should be called with point groups!");
			}

			return new PromptInputsWrapper
			(
				Facade,
				pointGroups,
				new AddToConstructionInputBucketStep
				(
					() => new List<Toy>(pointGroups)
				),
				() => Strings.PointsFeaturesText,
				() => GARSALIA.Data.Metrology.Strings.Input
			);
		}

		private PromptInputsWrapper _inputs;

		#endregion IPropertyFiller

		#region Measurement

		public override string MeasurementTypeIconResource => "ProbedFeatureIcon";

		#endregion

		public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
		{
			// The outermost call creates the guard; a repeat visit within the same walk returns an
			// empty set, which stops cycles.
			if (safety == null)
			{
				safety = new RecursionSafety();
			}
			else if (safety.HaveBeenHereBefore(this))
			{
				return new HashSet<IToyViewModel>();
			}

			// The push comes before visiting children and the pop after, so the guard covers only
			// the current call chain.
			safety.Push(this);

			var affected = base.GraphicItemsIAffect(safety);

			// A null child collection leaves only the base result; children without a view model
			// are skipped.
			var childViewModels = Toy.GetDirectChildToys()?
				.Select(toy => Facade.ViewModelForToy(toy))
				.Where(vm => vm != null)
				.SelectMany(vm => vm.GraphicItemsIAffect(safety));

			if (childViewModels != null)
			{
				affected.UnionWith(childViewModels);
			}

			safety.Pop();

			return affected;
		}
	}
}
