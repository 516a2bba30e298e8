/*
 * View model for an input bucket that sits under a parent measurement target. It collects the
 * graphic items it affects by merging in those reported by the view models of its direct child
 * toys. A shared RecursionSafety stack stops cycles in that walk. Its projection plane and
 * measurement limit both come from its parent: the single input plane of a Construction parent,
 * and the limit of the parent's measurement-target view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class InputBucketViewModel : MeasurementTargetViewModel<InputBucket>
	{
		#region SERIALIZATION

		protected InputBucketViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		#endregion SERIALIZATION

		public InputBucketViewModel(InputBucket toy, IFacade facade) : base(toy, facade)
		{
		}

		public override string IconResource
		{
			get
			{
				return "InputBucketTreeIcon";
			}
		}

		public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
		{
			// The top-level call creates the tracker, and nested calls pass the same one down. A
			// view model already on the stack returns an empty set rather than recursing again.
			if (safety == null)
				safety = new RecursionSafety();
			else if (safety.HaveBeenHereBefore(this))
				return new HashSet<IToyViewModel>(); //we have already been here, stop to prevent stackoverflow

			var vms = base.GraphicItemsIAffect(safety);

			#region process child toys
			// The child query below is lazy and only runs inside UnionWith. This view model
			// therefore stays pushed for the whole child walk, and Pop must follow UnionWith.
			safety.Push(this);

			// Child toys without a view model are skipped. If the child list is null, childToys
			// stays null and nothing is merged.
			var childToys = Toy.GetDirectChildToys()?
				.Select(toy => Facade.ViewModelForToy(toy))
				.Where(vm => vm != null)
				.SelectMany(vm => vm.GraphicItemsIAffect(safety));
			if (childToys != null)
			{
				vms.UnionWith(childToys);
			}

			safety.Pop();
			#endregion process child toys
			return vms;
		}

		private IMeasurementTargetViewModel GetParentTarget()
		{
			// A parent that is not a Toy becomes null here before it is passed to ViewModelForToy.
			var parentToy = Toy.GetParent() as Toy;
			var vm = Facade.ViewModelForToy(parentToy);

			return vm as IMeasurementTargetViewModel;
		}

		public override IToyViewModel ProjectionPlaneVm
		{
			get
			{
				// Only a Construction parent can supply a plane. Any other parent, or a
				// construction without a single input plane, gives null.
				if (!(Toy.GetParent() is Construction construction))
					return null;

				PlaneToy referencePlane = construction.GetSingleInputPlaneToy();

				if (referencePlane == null)
					return null;

				return referencePlane.GetViewModel();
			}
		}

		/// <summary>
		/// How many inputs are allowed under this measurement target
		/// </summary>
		public override int MeasurementLimit
		{
			// The limit follows the parent target's limit, and is 0 when there is no parent
			// measurement target.
			get { return this.GetParentTarget()?.MeasurementLimit ?? 0; }
		}
	}
}
