/*
 * Three menu actions let the user aim a connected instrument that can drive to a point, and each
 * hands off to a prompt workflow whose last step is PointInstrumentAtStep. The shared base decides
 * which instruments qualify and subscribes to instrument connection status changes.
 * PointInstrumentUserAction asks the user to pick the instrument.
 * PointSelectedInstrumentUserAction uses the single instrument in the current context.
 * PointInstrumentAtMeUserAction first fixes a target point from the context toy and then asks for
 * the instrument.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Data = GARSALIA.Data;
using Geometry = GARSALIA.Geometry;

namespace UI.BusinessLogic.Commands
{
	public abstract class PointInstrumentUserActionBase : SubscribingUserAction
	{
		public override string Tooltip => Strings.Point_Instrument_Tooltip;

		/// <summary>
		/// Yields an instrument only when the view model wraps one whose live instrument reports
		/// CanDriveToPoint as true; a null view model, a non-instrument view model or a missing
		/// live instrument all give null.
		/// </summary>
		protected static GARSALIA.Data.Metrology.Instrument GetConnectedPointableInstrumentOrNull(IToyViewModel vm)
		{
			var instrVm = vm as IInstrumentToyViewModel;
			if (instrVm?.LiveInstrument?.CanDriveToPoint == true)
			{
				return (GARSALIA.Data.Metrology.Instrument)instrVm.GetToy();
			}

			return null;
		}

		protected override Subscriptions Subscription => Subscriptions.InstrumentConnectionStatusChanged;

		public override string MenuTitle { get; } = Strings.Point_Instrument;

		public override string IconResource { get; } = "PointInstrumentIcon";
	}

	public class PointInstrumentUserAction : PointInstrumentUserActionBase
	{
		protected override bool OnCanExecute()
		{
			// Enabled as soon as any wrapped toy is a pointable instrument, whatever the
			// selection.
			return Facade.AllToyViewModels.Any(vm => GetConnectedPointableInstrumentOrNull(vm) != null);
		}

		protected override async Task OnExecute()
		{
			// The holder is filled by the selection step, and the lambda given to
			// PointInstrumentAtStep reads it only when invoked, so the pointing step sees the
			// chosen instrument instead of the holder's empty starting value.
			var instrumentHolder = new ToyHolder<GARSALIA.Data.Metrology.Instrument>();
			// Set up a prompting workflow for selecting the instrument to point
			var steps = new List<IPromptStep>
			{
				new SelectInstrumentStep(instrumentHolder,
					toy => GetConnectedPointableInstrumentOrNull(Facade.WaitForToyToBeWrapped(toy)) != null),
				new PointInstrumentAtStep(() => instrumentHolder.Toy)
			};

			Facade.PromptingManager.BeginPrompt(new PromptWorkflow(
				Facade,
				steps,
				() => MenuTitle
			));
		}
	}

	public class PointSelectedInstrumentUserAction : PointInstrumentUserActionBase
	{
		protected override bool OnCanExecute()
		{
			return GetSolePointableInstrument() != null;
		}

		protected override async Task OnExecute()
		{
			var inst = GetSolePointableInstrument();
			// Checked again at execute time; if the context no longer holds exactly one pointable
			// instrument, the action just returns.
			if (inst == null)
			{
				return;
			}

			var step = new PointInstrumentAtStep(() => inst);

			Facade.PromptingManager.BeginPrompt(new PromptWorkflow(
				Facade,
				step.Yield(),
				() => MenuTitle
			));
		}

		private GARSALIA.Data.Metrology.Instrument GetSolePointableInstrument()
		{
			var contextVms = ContextToyViewModels;
			// Only a single-item context counts; an empty context or several items give null.
			if (contextVms.Count == 1)
			{
				return GetConnectedPointableInstrumentOrNull(contextVms[0]);
			}

			return null;
		}
	}

	public class PointInstrumentAtMeUserAction : PointInstrumentUserActionBase
	{
		protected override bool OnCanExecute()
		{
			var tgt = GetPointableToyFromContext();
			if (tgt == null)
			{
				return false;
			}

			// Needs both a pointable target in the context and at least one connected pointable
			// instrument.
			return Facade.AllToyViewModels.Any(vm => GetConnectedPointableInstrumentOrNull(vm) != null);
		}

		protected override async Task OnExecute()
		{
			if (!OnCanExecute())
			{
				return;
			}

			var toy = GetPointableToyFromContext();

			var tvm = Facade.WaitForToyToBeWrapped(toy);
			var resultOptions = new List<IToyViewModel>();
			// Options are limited to construction outputs that pass CanBePointedAt; if the
			// resolver returns null, nothing further happens.
			AmbiguityResolver.GetOptionsForSelection(tvm, ref resultOptions, SelectionSource.None, AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions, CanBePointedAt);
			var selected = await AmbiguityResolver.Solve(resultOptions);
			if (selected == null)
			{
				return;
			}

			// The target point is taken from the resolved toy now, before any instrument is
			// chosen, so it is already fixed when the workflow starts.
			var instrumentHolder = new ToyHolder<GARSALIA.Data.Metrology.Instrument>();

			// Set up a prompting workflow for selecting the instrument to point
			var steps = new List<IPromptStep>
			{
				new SelectInstrumentStep(instrumentHolder,
					toy =>
					{
						return (Facade.WaitForToyToBeWrapped(toy) as InstrumentToyViewModel)?.LiveInstrumentVM?.LiveInstrument.CanDriveToPoint == true;
					}
				),
				new PointInstrumentAtStep(() => instrumentHolder.Toy, ((Geometry.IPointReducible)selected.GetToy()).GetReduciblePoint())
			};

			Facade.PromptingManager.BeginPrompt(new PromptWorkflow(
				Facade,
				steps,
				() => MenuTitle
			));
		}

		private static bool CanBePointedAt(IToyViewModel tvm)
		{
			return tvm.GetToy() is GARSALIA.Data.Metrology.PhysicalToy pt && pt is GARSALIA.Geometry.IPointReducible && pt.Valid;
		}

		private Toy GetPointableToyFromContext()
		{
			var contextToys = ContextToys;
			if (contextToys.Count != 1)
			{
				return null;
			}

			// A construction is returned itself when its actual physical toy, nominal or computed
			// nominal is valid and point-reducible, checked in that order; the resolver later
			// picks the concrete output to aim at.
			if (contextToys[0] is GARSALIA.Data.Metrology.Construction construction)
			{
				var actual = construction.GetActualPhysicalToy();
				if (actual != null && actual.Valid && actual is Geometry.IPointReducible)
				{
					return construction;
				}

				var nominal = construction.GetNominal();
				if (nominal != null && nominal.Valid && nominal is Geometry.IPointReducible)
				{
					return construction;
				}

				var cnom = construction.GetComputedNominal();
				if (cnom != null && cnom.Valid && cnom is Geometry.IPointReducible)
				{
					return construction;
				}
			}
			// Construction above is also pointable, because it has a geometric nominal, but it should be pointable to that, not itself
			else if (contextToys[0] is Geometry.IPointReducible)
			{
				// A non-construction toy is returned as is; its validity is checked later, by
				// CanBePointedAt.
				return contextToys[0];
			}

			return null;
		}
	}
}
