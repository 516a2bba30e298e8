using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	//UD: FRS: 3.1.1.14
	/// <summary>
	/// Command to set the frame of reference of alignments.
	/// </summary>
	public class SetRPSFrameOfReferenceCommand : CommandBase
	{

		/// <summary>
		/// Create a SetRPSFrameOfReferenceCommand to make a frame toy the frame of reference of the alignments.
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="alignments"></param>
		/// <param name="newFrame"></param>
		public SetRPSFrameOfReferenceCommand(IFacade facade, IEnumerable<Alignment> alignments, FrameToy newFrame) : base(facade)
		{
			// Copied to a list so later changes to the caller's sequence do not change what Do and
			// Undo walk; a null argument leaves this null and Do would throw.
			_alignments = alignments?.ToList();
			_newFrame = newFrame;
		}

		public override string Description { get; set; } = Localization.Strings.SetAlignmentFrameText;

		#region Run the command

		/// <summary>Do</summary>
		public override async Task Do()
		{
			foreach (var alignment in _alignments)
			{
				// Add throws on a duplicate key, so the same alignment listed twice, or Do run
				// again without an Undo in between, fails here.
				_previousFrame.Add(alignment, alignment.GetFrameOfReference());
				alignment.SetFrameOfReference(_newFrame);

				//If this alignment has an RPSAlignmentVM, update all inners to calculate new DOF
				if (Facade.ViewModelForToy(alignment) is RpsAlignmentViewModel avm)
				{
					// The old weights are cached before any are replaced, because the loop below
					// overwrites every input's component weights.
					var componenetWeights = new Dictionary<WeightToyVector, NVector>();
					_previousComponentWeights.Add(alignment, componenetWeights);

					//Cache previous component weights
					foreach (var input in avm.RpsAlignmentFeatures.InputList)
					{
						componenetWeights.Add(input.InnerWeight, input.InnerWeight.ComponentWeights);
					}
					FrameToy newFrame = alignment.GetFrameOfReference();
					foreach (var input in avm.RpsAlignmentFeatures.InputList)
					{
						// Degrees of freedom depend on the frame, so each input's weights are
						// recomputed against the frame just set.
						input.InnerWeight.ComponentWeights = RpsAlignmentViewModel.EvaluateDegreesOfFreedom(newFrame, input.WeightCubbyVm.GetToy() as Construction);
						PostChangesToToy(input.InnerWeight, false, true);
					}
				}
				alignment.OnThingChangedAutoCancel();
			}
			RequestDirtSweep();
		}

		/// <summary>Undo</summary>
		public override async Task Undo()
		{
			foreach (var alignment in _alignments)
			{
				// Restores the frame first so the restored weights match the frame they were
				// computed for.
				alignment.SetFrameOfReference(_previousFrame[alignment]);
				if (_previousComponentWeights.TryGetValue(alignment, out var componentWeights))
				{
					foreach (var weight in componentWeights)
					{
						weight.Key.ComponentWeights = weight.Value;
						PostChangesToToy(weight.Key, false, true);
					}
				}
				alignment.OnThingChangedAutoCancel();
			}
			RequestDirtSweep();
			// Cleared after undo so the next Do can add the same alignments again without
			// duplicate keys.
			_previousFrame.Clear();
			_previousComponentWeights.Clear();
		}

		#endregion

		#region Local Data

		/// <summary>New frame to be set as frame of reference.</summary>
		private readonly FrameToy _newFrame;

		/// <summary>List of alignments to set frame on</summary>
		private readonly List<Alignment> _alignments;

		/// <summary>Previous frame to undo back to.</summary>
		private readonly Dictionary<Alignment, FrameToy> _previousFrame = new Dictionary<Alignment, FrameToy>();

		/// <summary>Previous component weights to undo back to.</summary>
		private readonly Dictionary<Alignment, Dictionary<WeightToyVector, NVector>> _previousComponentWeights = new Dictionary<Alignment, Dictionary<WeightToyVector, NVector>>();

		#endregion
	}
}
