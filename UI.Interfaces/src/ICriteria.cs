using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;

namespace UI.Interfaces
{
	/// <summary>
	/// Center interface for current and future criteria types...whether grouped together
	/// or not.
	/// </summary>
	/// <seealso cref="UI.Interfaces.Data.ITreeNodeDescriptor" />
	/// <seealso cref="System.IDisposable" />
	/// <seealso cref="UI.Interfaces.Data.IRefreshable" />
	/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
	public interface ICriteria : IToyViewModel, ITreeNodeDescriptor, IDisposable, IRefreshable, INotifyPropertyChanged, IExposeToy
    {

		/// <summary>
		/// Gets the criteria.
		/// </summary>
		/// <value>
		/// The criteria.
		/// </value>
		ICriteriaSetViewModel Criteria { get; }

		/// <summary>
		/// Thread-safe map from criteria type to whether that type is active for this item.
		/// </summary>
		GarsaliaThreadSafeDictionary<Criteria.Type, bool> ActiveCriteriaSettings { get; }
		
		/// <summary>
		/// Gets whether the criteria supports GD&T checks.
		/// </summary>
		bool SupportsGdtChecks { get; }

		/// <summary>
		/// Gets the criteria source.
		/// </summary>
		/// <value>
		/// The criteria source.
		/// </value>
		ITolerancedCriteriaSet CriteriaSource { get; }

		/// <summary>
		/// Nominal overrides applied on top of CriteriaSource. SetCriteriaNominalPayload targets a
		/// set of this type.
		/// </summary>
		NominalOverrideSet CriteriaNominalOverrides { get; }

		/// <summary>
		/// Called when getting the panel that would otherwise show a source in view.
		/// </summary>
		/// <returns>The list of criteria types to not show</returns>
		List<Criteria.Type> CriteriaTypesToHide();
	}

	/// <summary>
	/// Represents a detail row on an Source List for the Criteria Editor.  When implemented by someone
	/// It represents one item from a Source List (based on how we would be accessing it's column data)
	///
	/// I'm changing this to represent a single item, be it source from a multi edit
	/// or not.
	/// </summary>
	/// <remarks>
	///	This new interface subsumes the VM for RedCriteriaDetailViewModel
	///	and now it is the detail not just inside of source lists,
	/// but the detail, period. I renamed the type from SourceListItem
	/// to CriteriaDetail, similarly, I renamed the watched properties
	/// to ShowItemColumn, ToleranceDiff, ShowToleranceColumns, and
	/// CriteriaDeviationState
	/// </remarks>

	/// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
	/// <seealso cref="System.IDisposable" />
	/// <seealso cref="UI.Interfaces.Data.IRefreshable" />
	/// <seealso cref="UI.Interfaces.Data.ICultureChanged" />
	/// <seealso cref="UI.Interfaces.Data.ISelectionItem" />
	public interface ICriteriaDetail : IRefreshable, ICultureChanged, ISelectionItem, IDisposable
	{
		/// <summary>
		/// Whether this detail row's criteria is switched on.
		/// </summary>
		bool Active
		{
			get; set;
		}

		TolerancedCriteriaDouble Criteria
		{
			get; set;
		}

		/// <summary>
		/// The criteria type this row shows. It keys the match against criteria sets.
		/// </summary>
		Criteria.Type Tag { get; }

		/// <summary>
		/// Calculates the background brush to use for the label displays (nominal,
		/// delta) and the tolerance displays (low/high), based on the
		/// viewmodel's internal state and the app's theme.
		/// </summary>
		/// <returns></returns>
		CriteriaDeviationState CriteriaDeviationState { get; }

		/// <summary>
		/// Gets the <see cref="IToyViewModel"/> that is the source of our Criteria.  (Either the single Superbubble,
		/// or the multi-proxy...or any other...)
		/// </summary>
		IToyViewModel CriteriaSourceViewModel { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the ItemNameColumn should be visible or not.
		/// </summary>
		/// <remarks>
		/// THe number one consumer of this property is the ByCriteriaSource (FennoVan) detail panel where
		/// we do NOT want to show this at all.
		/// </remarks>
		bool ItemNameColumnVisible
		{
			get; set;
		}

		/// <summary>
		/// Despite the name this is a property. It returns the view boss for the editor.
		/// </summary>
		IViewBoss GetEditorDialog { get; }

		/// <summary>
		/// Does this detail row match this given criteria in sparkly way?
		/// </summary>
		/// <param name="tolerancedCriteria"></param>
		/// <param name="currentIndex"></param>
		/// <returns></returns>
		/// <remarks>
		/// This is a weird function, we should be able to test for equal without
		/// having to pass in a current index....but the information available to the detail row
		/// doesn't seem to be enough to decouple.
		/// </remarks>
		bool DoesThisWrappedItemMatchThisCriteria(TolerancedCriteriaDouble tolerancedCriteria, int currentIndex);

		/// <summary>
		/// Get or sets the current index of the item associated with this detail item.
		/// </summary>
		/// <remarks>
		/// Used in the detail's view, as well as in DoesThisWrappedItemMatchThisCriteria.
		/// Is needed there because the _watcher item we subscribe on is of nature "IList<ICriteria>" (the source),
		/// which means when the collection changes (i.e. add or remove) we don't know which criteria nature
		/// it applies to.
		///
		/// We should fix that so we know which tolerancedCriteria one was added/removed to/from so we don't
		/// have to play a silly match game.  This index stuff is an artifacty side effect of that, ick.
		/// </remarks>
		public int CurrentIndex { get; set; }

		/// <summary>
		/// Gets the criteria info list to pass to the ICriteriaUpdater that needs to be updated by this detail item.
		/// </summary>
		List<(ITolerancedCriteriaSet criteriaSet, Criteria.Type criteriaType)> GetCriteriaInfo { get; }

		/// <summary>
		/// The bool argument is true when the user chose reset all. Each payload carries the
		/// previous and new nominal for undo.
		/// </summary>
		Func<bool /* true if the user hits 'reset all' */, List<SetCriteriaNominalPayload>> GetCriteriaNominalPayloads { get; }
	}

	public interface IMultiCriteriaDetail : ICriteriaDetail
	{
		/// <summary>
		/// The per-source details this multi detail stands for.
		/// </summary>
		List<ICriteriaDetail> SourceCritDetails { get; }
	}

	/// <summary>
	/// Defines the common base interface for criteria in single and multi mode.
	/// </summary>
	/// <remarks>
	/// 'Transitionary' when we redesign the multi edit, this goes away.
	/// </remarks>
	public interface ICriteriaPanelViewModel : IMultiPanel, IRefreshable, IDisposable
	{
		/// <summary>
		/// Replaces the panel's contents with the given criteria items.
		/// </summary>
		void LoadCriteriaItems(IEnumerable<ICriteria> items);

		/// <summary>
		/// Gets the selected items.
		/// </summary>
		IEnumerable<ICriteriaDetail> GetSelectedItems { get; }
	}

	/// <summary>
	/// A top level interface we give views to let them know what sort of Criteria
	/// is acting as their DataContext power hungry DataContext.
	/// </summary>
	public interface ICriteriaSetViewModel : IRefreshable, IDisposable
	{
		/// <summary>
		/// Gets the criteria items.
		/// </summary>
		/// <value>
		/// The criteria items.
		/// </value>
		IList<ICriteriaDetail> CriteriaItems { get; }
		
		/// <summary>
		/// Returns a value indicating whether this criteria is in tolerance.
		/// </summary>
		/// <returns></returns>
		bool InTolerance();

		/// <summary>
		/// The set in its own frame. Use GetCriteriaSetInFrame for another reference frame.
		/// </summary>
		TolerancedCriteriaSet CriteriaSet { get; }

		/// <summary>
		/// Returns the criteria in the local ref frame.
		/// </summary>
		/// <param name="frameOfReference"></param>
		/// <returns></returns>
		TolerancedCriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference);

		/// <summary>
		/// Gets a value indicating whether the item column should show.
		/// </summary>
		/// <value>
		///   <c>true</c> if [show item column]; otherwise, <c>false</c>.
		/// </value>
		bool ShowItemColumn { get; }
	}
}
