using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Globalization;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Command to make the values for a TolerancedCriteria the same.
	/// </summary>
	public class SetSymmetricTolerance : CommandBase
	{
		/// <summary>
		/// Construct a command for making the tolerance of a criteria on the
		/// specified toy symmetric.
		/// </summary>
		/// <param name="facade">Facade to reference for the command</param>
		/// <param name="toy">toy holding the criteria</param>
		/// <param name="criteria">Criteria filter</param>
		public SetSymmetricTolerance(IFacade facade, Toy toy, Func<TolerancedCriteriaDouble> criteria) : base(facade)
		{
			_toy = toy;
			_criteriaToSet = criteria;
		}

		/// <summary>
		/// New value to set
		/// </summary>
		public ToleranceDouble NewCriteriaValue
		{
			set { _newCriteriaValue = value; }
		}

		/// <summary>
		///  If true, use the low tolerance value
		/// </summary>
		public bool UseLowTolerance
		{
			set { _useLowTolerance = value; }
		}

		public override async Task Do()
		{
			// With no tolerance side chosen Do does nothing, so undo has nothing to restore.
			if (_useLowTolerance == null)
				return;

			//Save the old value:
			_oldCriteriaSet = new TolerancedCriteriaDouble();
			if (_criteriaToSet().Tolerance != null)
			{
				_oldCriteriaSet.Criteria = _criteriaToSet().Criteria;
				_oldCriteriaSet.Tolerance = new ToleranceDouble();
				_oldCriteriaSet.Tolerance.LowTol = _criteriaToSet().Tolerance.LowTol;
				_oldCriteriaSet.Tolerance.UseLow = _criteriaToSet().Tolerance.UseLow;
				_oldCriteriaSet.Tolerance.HighTol = _criteriaToSet().Tolerance.HighTol;
				_oldCriteriaSet.Tolerance.UseHigh = _criteriaToSet().Tolerance.UseHigh;
			}
			//Assign according to which tolerance it was called with
			if (_useLowTolerance.Value)
			{
				// Math.Abs lets a negative entry still give a symmetric band, e.g. -0.2 gives
				// ±0.2.
				_criteriaToSet().Tolerance.SetSymmetric(Math.Abs(_newCriteriaValue.LowTol));
			}
			else
			{
				_criteriaToSet().Tolerance.SetSymmetric(Math.Abs(_newCriteriaValue.HighTol));
			}
			// Both sides are switched on so the symmetric band is applied on both sides.
			_criteriaToSet().Tolerance.UseLow = true;
			_criteriaToSet().Tolerance.UseHigh = true;
			SetOrAdd();
		}

		public override async Task Undo()
		{
			if (_oldCriteriaSet == null)
				return;
			// Undo points the accessor at the saved copy; a later Do would then save and edit that
			// copy, not the original criteria.
			_criteriaToSet = () => _oldCriteriaSet;
			SetOrAdd();
		}

		private void SetOrAdd()
		{
			// Evaluated before storing so the toy receives a criteria with an up-to-date result.
			_criteriaToSet().EvaluateTolerance();

			(_toy as ITolerancedCriteriaSet)?.CriteriaTolerances?.SetOrAdd(_criteriaToSet());
			// tell the toy it changed.  This will take care of recomputation of dimensions as needed.
			_toy.OnThingChangedAutoCancel();
			this.RequestDirtSweep();
		}

		/// <summary>
		/// Description of the command 
		/// </summary>
		public override string Description
		{
			get
			{
				if (_useLowTolerance != null)
				{
					if (_useLowTolerance.Value)
					{
						var oldVal = string.Empty;
						if (_oldCriteriaSet != null && _oldCriteriaSet.Tolerance != null)
							oldVal = _oldCriteriaSet.Tolerance.LowTol.ToString(CultureInfo.CurrentCulture);
						return string.Format(Strings.Set_symmetrical_value_for_Tolerance__0__from__1_, _newCriteriaValue, oldVal);
					}

					var oldVal2 = string.Empty;
					if (_oldCriteriaSet != null && _oldCriteriaSet.Tolerance != null)
						oldVal2 = _oldCriteriaSet.Tolerance.HighTol.ToString(CultureInfo.CurrentCulture);
					return string.Format(Strings.Set_symmetrical_value_for_Tolerance__0__from__1_, _newCriteriaValue, oldVal2);
				}

				// Without a chosen side only the new value can be shown.
				return string.Format(Strings.Set_symmetrical_value_for_Tolerance__0__with_non_indicated_Tolerance_type, _newCriteriaValue);
			}
			set { }
		}

		private readonly Toy _toy;

		private Func<TolerancedCriteriaDouble> _criteriaToSet;

		/// <summary>
		/// this type of tolerancing indicated
		/// This should only be null if the tolerance type was Plus/Minus.
		/// </summary>
		bool? _useLowTolerance;

		/// <summary>
		/// New ToleranceDouble indicated and saved for Undo.
		/// </summary>
		private ToleranceDouble _newCriteriaValue;
		/// <summary>
		/// old TolerancedCriteriaDouble that may be replaced.
		/// </summary>
		private TolerancedCriteriaDouble _oldCriteriaSet;

	}
}
