/*
 * Exposes angular fit statistics (RMS, average, maximum and count) from a supplied list of fit
 * results as lazily built display values for binding. Each display value reads its number through
 * a delegate that calls the summary function on every read, so it always shows whatever list that
 * function currently returns. The tolerance predicate from the constructor flags the maximum as
 * out of range and backs two boolean properties, which ProcessorRefresh notifies explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Fitting;


using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables
{
	public class AngularFitResultsBindable : RefreshableVmBase
	{
		private readonly IFacade _facade;


		private Func<List<FitResults>> _fitResults;
		private readonly Func<double, bool> _isOutsideTolerance;

		private AngleValue _rms;
		private AngleValue _avg;
		private AngleValue _max;
		private IntValue _count;

		public AngularFitResultsBindable(IFacade facade, Func<List<FitResults>> summary, Func<double, bool> isOutsideTolerance)
		{
			_facade = facade;
			_fitResults = summary;
			_isOutsideTolerance = isOutsideTolerance;
		}

		/// <summary>
		/// Calls the supplied function on each access; nothing is cached, and a null list gives
		/// null statistics through the ?. operators.
		/// </summary>
		private List<FitResults> LastFitResults => _fitResults();

		public double? GetRmsFitResults() => LastFitResults?.Define(f => f?.Rms);

		[Refreshable]
		public AngleValue AngularRms
		{
			get
			{
				if (_rms == null)
				{
					_rms =
						new AngleValue(() => _facade, () => "RMS", DisplayPropertyTooltip.None, true)
						{
							DataSource = GetRmsFitResults
						};
				}
				return _rms;
			}
		}


		[Refreshable]
		public AngleValue AngularAvg
		{
			get
			{
				if (_avg == null)
				{
					_avg =
						new AngleValue(() => _facade, () => "Avg", DisplayPropertyTooltip.None, true)
						{
							DataSource = () => LastFitResults?.Define(f => f?.Avg)
						};
				}
				return _avg;
			}
		}

		public double? GetMaxFitResults() => LastFitResults?.Define(f => f?.Max);
		[Refreshable]
		public AngleValue AngularMax
		{
			get
			{
				if (_max == null)
				{
					// The out-of-range check returns null when there is no maximum, giving no
					// verdict instead of reporting "within tolerance".
					_max =
						new AngleValue(() => _facade, () => Strings.Max, DisplayPropertyTooltip.None, true)
						{
							DataSource = GetMaxFitResults,
							DataValueIsOutOfRangeCheck =
								() => !GetMaxFitResults().HasValue ? (bool?)null : _isOutsideTolerance.Invoke(GetMaxFitResults().Value)
						};
				}
				return _max;
			}
		}


		[Refreshable]
		public IntValue AngularCount
		{
			get
			{
				if (_count == null)
				{
					_count =
						new IntValue(() => _facade, () => Strings.Count, DisplayPropertyTooltip.None, true)
						{
							DataSource = () => LastFitResults?.Define(f => f?.Count)
						};
				}
				return _count;
			}
		}

		/// <summary>
		/// False when no value exists, so a missing result never reads as out of tolerance.
		/// </summary>
		public bool MaxAngularOutsideTolerance => GetMaxFitResults().HasValue && _isOutsideTolerance.Invoke(GetMaxFitResults().Value);

		public bool RmsAngularOutsideTolerance => GetRmsFitResults().HasValue && _isOutsideTolerance.Invoke(GetRmsFitResults().Value);


		/// <summary>
		/// These two properties carry no Refreshable attribute, so their change notifications are
		/// raised here after the base refresh.
		/// </summary>
		public override void ProcessorRefresh()
		{
			base.ProcessorRefresh();
			RaisePropertyChanged(nameof(MaxAngularOutsideTolerance));
			RaisePropertyChanged(nameof(RmsAngularOutsideTolerance));
		}

	}
}
