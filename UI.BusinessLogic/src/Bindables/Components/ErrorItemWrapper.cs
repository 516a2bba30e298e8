using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    /// <summary>
    /// One point of a per-item error list, shown in a grid and plotted on a chart with its index as
    /// X and its display value as Y.
    /// </summary>
    [DebuggerDisplay("Error: {ItemName.BindableText}, Value: {Value.BuildingValue}")]
    public class ErrorItemWrapper : RefreshableVmBase, IChartPoint
    {
        protected readonly IFacade _facade;
        TextValue _name;
        private double _index;
        private protected Func<double, bool> _isOutsideTolerance;
        LengthValue _value;
        ButtonValue _deleteItem;

        private readonly Func<ErrorItemWrapper, DeleteCommand> _getDeleteForThisItem;
        private readonly Action<ErrorItemWrapper> _removeItem;

        /// <summary>
        /// This property is a list of items the use has selected to show error
        /// for... the idea is to allow the user to select a couple of good and
        /// outlier points that might be causing the best-fit error and see if
        /// the error is reduced if they are removed.
        /// </summary>
        public static SafeObservableCollection<ErrorItemWrapper> SelectedItems { get; } = new SafeObservableCollection<ErrorItemWrapper>();

        public ErrorItemWrapper(IFacade facade, ErrorItem errorItem, double index, Func<double, bool> isOutsideTolerance, Func<ErrorItemWrapper, DeleteCommand> getDeleteForItem, Action<ErrorItemWrapper> removeItem)
        {
            _facade = facade;
            ErrorItem = errorItem;
            _index = index;
            _isOutsideTolerance = isOutsideTolerance;
            _getDeleteForThisItem = getDeleteForItem;
            _removeItem = removeItem;

            LabelVisibility = false;
            IsSelected = false;
        }

        public ErrorItem ErrorItem { get; set; }
            
        /// <summary>
        /// True if the item's TOTAL error is greater than the tolerance
        /// Used for coloring in the graph results panel
        /// </summary>
        public bool IsOutsideTolerance => _isOutsideTolerance(ErrorItem.Value);

        public TextValue ItemName => _name ??
                                    (_name = new TextValue(() => _facade, () => Strings.Name, DisplayPropertyTooltip.None, false) { DataSource = () => ErrorItem?.Name });

        public virtual bool IsVisible => true;

        public DeleteCommand GetDeleteCommand => _getDeleteForThisItem(this);

        /// <summary>
        /// Clicking removes the wrapper from its list first, then returns the delete command to
        /// run. The button is hidden when no delete command is available.
        /// </summary>
        public ButtonValue DeleteItem => _deleteItem ??
           (_deleteItem = new ButtonValue(() => "", () => "", DisplayPropertyTooltip.None, HorizontalAlignment.Left)
           {
                OnUserClicked = () => { _removeItem(this); return GetDeleteCommand; },
                VisibilityCheck = () => GetDeleteCommand != null
           });

        public LengthValue Value => _value ??
                (_value = new LengthValue(() => _facade, () => Strings.Value, DisplayPropertyTooltip.None, false)
                {
                    DataSource = () => ErrorItem?.Value,
                    DataValueIsOutOfRangeCheck = () => IsOutsideTolerance
                });

        /// <summary>
        /// Absolute size of the error; a missing item counts as zero.
        /// </summary>
        public double Deviation => Math.Abs(ErrorItem?.Value ?? 0);

        public override string ToString() => "INCORRECT BINDING PATH";

        #region IChartPoint
        public double XVal => _index;
        /// <summary>
        /// A missing display value plots at zero.
        /// </summary>
        public double YVal => Value.DisplayValue.Value.GetValueOrDefault();
        public string Name => ItemName.BindableText;
        public bool LabelVisibility { get; set; }

        /// <summary>
        /// Selection lives only in the shared SelectedItems list; the checks keep an item from
        /// being added twice or removed when absent.
        /// </summary>
        public bool IsSelected
        {
            get => SelectedItems.Contains(this);
            set
            {
                if (!SelectedItems.Contains(this) && value)
                    SelectedItems.Add(this);
                if (SelectedItems.Contains(this) && !value)
                    SelectedItems.Remove(this);
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            RaisePropertyChanged(nameof(XVal));
            RaisePropertyChanged(nameof(YVal));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(LabelVisibility));
            RaisePropertyChanged(nameof(IsSelected));
            RaisePropertyChanged(nameof(IsOutsideTolerance));
            RaisePropertyChanged(nameof(IsVisible));
        }
        #endregion
    }

    /// <summary>
    /// Adds the vector delta of the error item; the new ErrorItem property hides the base one with
    /// the vector-typed item, and both point to the same object.
    /// </summary>
    public class ErrorItemVecWrapper : ErrorItemWrapper
    {
        FreeVectorValue _deltaDisplay;
        DeltaFreeVectorBindable _deltaBindable;

        public new ErrorItemVec ErrorItem { get; }

        public ErrorItemVecWrapper(IFacade facade, ErrorItemVec errorItem, double index, Func<double, bool> isOutsideTolerance, Func<ErrorItemWrapper, DeleteCommand> getDeleteForItem, Action<ErrorItemWrapper> removeItem) : base(facade, errorItem, index, isOutsideTolerance, getDeleteForItem, removeItem)
        {
            ErrorItem = errorItem;
        }

        [Refreshable]
        public FreeVectorValue DeltaDisplay => _deltaDisplay ??
                                               (_deltaDisplay = new FreeVectorValue(() => _facade, () => Strings.Delta, DisplayPropertyTooltip.None, true)
                                               {
                                                   DataSource = () => ErrorItem?.Delta
                                               });

        /// <summary>
        /// Virtual for override in cases that don't apply (aka most of them): <seealso cref="ErrorItemVecBestFitWrapper"/>.
        /// </summary>
        public virtual BoolValue UsedInFit => null;

        /// <summary>
        /// Without best-fit data UsedInFit is null, so the delta bindable receives null for its fit
        /// flag.
        /// </summary>
        [Refreshable]
        public DeltaFreeVectorBindable DeltaBindable => _deltaBindable ?? (_deltaBindable = new DeltaFreeVectorBindable(_facade, () => ErrorItem?.Delta, _isOutsideTolerance, () => UsedInFit?.BuildingValue));
    }

    public class ErrorItemVecBestFitWrapper : ErrorItemVecWrapper
    {
        BoolValue _usedInFit;
        BoolValue _usingOverallWeight;

        public new ErrorItemVecBestFit ErrorItem { get; }
        public Cubby NominalCubby => ErrorItem?.NominalCubby;
        /// <summary>
        /// When no cubby or weight item exists, a fresh default weight item is returned on each
        /// access and is not stored.
        /// </summary>
        public WeightToyVector WeightToy => NominalCubby?.GetWeightToy<GARSALIA.Data.Metrology.WeightToyVector>() ?? new GARSALIA.Data.Metrology.WeightToyVector();

        public ErrorItemVecBestFitWrapper(IFacade facade, ErrorItemVecBestFit errorItem, double index, Func<double, bool> isOutsideTolerance, Func<ErrorItemWrapper, DeleteCommand> getDeleteForItem, Action<ErrorItemWrapper> removeItem) : base(facade, errorItem, index, isOutsideTolerance, getDeleteForItem, removeItem)
        {
            ErrorItem = errorItem;
        }

        /// <summary>
        /// No need to display unused points in any error graph.
        /// Best fit vec wrapper only.
        /// </summary>
        public override bool IsVisible => ErrorItem?.UsedInFit ?? false;

        /// <summary>
        /// Only for best-fit error items.
        /// This value allows filtering certain error items out of a best-fit calculation,
        /// since some points are used only for their parent points.
        /// </summary>
        [Refreshable]
        public override BoolValue UsedInFit => _usedInFit ?? (_usedInFit = new BoolValue(() => Strings.Used_In_Fit, DisplayPropertyTooltip.None) { DataSource = () => ErrorItem?.UsedInFit });

        /// <summary>
        /// Only for best fit error items.
        /// This value allows each point to ignore the overall weight, so only it's weight is used in fits.
        /// </summary>
        [Refreshable]
        public BoolValue UsingOverallWeight => _usingOverallWeight ??
                                               (_usingOverallWeight = new BoolValue(() => Strings.Using_Overall_Weight, DisplayPropertyTooltip.None)
                                               {
                                                   DataSource = () => WeightToy.OverallWeight > 0,
                                                   OnUserChanged = () => NominalCubby == null ? null : new InsertOrUpdateWeightCommand(_facade, WeightToy, NominalCubby, NominalCubby.GetToy(), nameof(WeightToy.OverallWeight), UsingOverallWeight.BuildingValue ? 1.0 : 0.0)
                                               });
    }
}
