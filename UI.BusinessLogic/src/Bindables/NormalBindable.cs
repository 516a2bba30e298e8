/*
 * Builds the bindable set of normal-vector controls for one physical toy: a multi-unit vector
 * value for the normal, Edit and Reverse buttons, and an optional point-normal sub-bindable. Both
 * buttons share one visibility rule, ShowEditButtons. That rule, like ShowNormal, depends on
 * whether the point-normal sub-bindable exists and on its DeleteNormal visibility. The boolean
 * values are created lazily on first access and cached afterwards.
 */
using System;
using System.Linq;

using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class NormalBindable : RefreshableVmBase
    {
        /// <summary>
        /// Kept for ShowEditButtons, which re-reads the toy on every evaluation rather than caching
        /// it.
        /// </summary>
        private readonly IPhysicalToyViewModel _vm;

        public NormalBindable(IFacade facade, IPhysicalToyViewModel vm, Func<IMultiPanel> panel)
        {
            _vm = vm;
            Normal = new MultiUnitVectorValue(vm.Facade, vm.GetNormalDisplayProperty().Yield(), new object[] { vm }, panel);
            // Reverse returns a ReverseNormalCommand over a one-element list holding this toy, and
            // the button hides whenever ShowEditButtons is false.
            ReverseNormalButtonValue = new ButtonValue(() => Strings.Reverse_Normal, () => Strings.Reverse)
                                       {
                                           VisibilityCheck = () => ShowEditButtons,
                                           OnUserClicked = () => new ReverseNormalCommand(facade, (((IExposeToy)vm).GetToy() as PhysicalToy).YieldList())
                                       };
            // Edit opens an edit view over the button's Data, filtered to physical toy view
            // models, and returns null, so the click itself issues no command.
            EditNormalButtonValue = new ButtonValue(() => Strings.Edit_Normal, () => Strings.Edit)
                                    {
                                        OnUserClicked = () =>
                                                        {
                                                            var view
                                                                = new EditNormalVectorViewModel(facade, EditNormalButtonValue.Data().OfType<IPhysicalToyViewModel>(), panel, () => Strings.Edit_Normal);
                                                            view.ShowAndForget();

                                                            return null;
                                                        },
                                        VisibilityCheck = () => ShowEditButtons,
                                        Data = () => vm.Yield()
                                    };
            // May be null, and UsingPointNormalControlMode treats a null result as the ordinary,
            // non point-normal mode.
            PointNormalBindable = PointNormalBindable.GetPointNormalBindable(facade, _vm.GetToy() as PhysicalToy);
        }

        #region Normal
        [Property(group: Group.None, Composite = CompositeGroup.Normal, Order = 7)]
        public UnitVectorValue Normal { get; }
        #endregion

        #region FlipNormal
        [Property(group: Group.None, Composite = CompositeGroup.Normal, Order = 8)]
        public ButtonValue EditNormalButtonValue { get; }
        #endregion

        #region ReverseNormal
        [Property(group: Group.None, Composite = CompositeGroup.Normal, Order = 8)]
        public ButtonValue ReverseNormalButtonValue { get; }
        #endregion


        [Drillable(group: Group.None)]
        public PointNormalBindable PointNormalBindable { get; }

        #region UsingPointNormal
        private BoolValue _usingPointNormalMode;
        [Property(group: Group.None, Composite = CompositeGroup.Normal)]
        public BoolValue UsingPointNormalControlMode
        {
            get
            {
                if (_usingPointNormalMode == null)
                {
                    _usingPointNormalMode = new BoolValue(() => null, DisplayPropertyTooltip.None);
                    // True exactly when a point-normal sub-bindable was obtained in the
                    // constructor.
                    _usingPointNormalMode.DataSource = () => PointNormalBindable != null;
                }

                return _usingPointNormalMode;
            }
        }
        #endregion

        #region ShowNormal
        private BoolValue _showNormal;
        [Property(group: Group.None, Composite = CompositeGroup.Normal)]
        public BoolValue ShowNormal
        {
            get
            {
                if (_showNormal == null)
                {
                    _showNormal = new BoolValue(() => null, DisplayPropertyTooltip.None);
                    // In point-normal mode the normal is shown only while the sub-bindable's
                    // DeleteNormal is visible, and otherwise it is always shown.
                    _showNormal.DataSource = () => UsingPointNormalControlMode.BuildingValue ? PointNormalBindable?.DeleteNormal.IsVisible : true;
                }

                return _showNormal;
            }
        }
        #endregion

        /// <summary>
        /// Gives true only for a toy that is a PhysicalToy with IsComputed false, because a failed
        /// cast makes the negation null, which fails the == true test. For such a PointToy the
        /// result follows DeleteNormal visibility in point-normal mode, and otherwise whether its
        /// Normal is set. Any other physical toy gets true. Example: a non-computed PointToy with a
        /// null Normal, outside point-normal mode, gives false.
        /// </summary>
        public bool ShowEditButtons => !(_vm.GetToy() as PhysicalToy)?.IsComputed == true ? _vm.GetToy() is PointToy ptToy ?
                                                                                               UsingPointNormalControlMode.BuildingValue ? PointNormalBindable.DeleteNormal.IsVisible : ptToy.Normal != null
                                                                                               : true : false;
    }
}
