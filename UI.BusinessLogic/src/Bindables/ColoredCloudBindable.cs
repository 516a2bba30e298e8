/*
 * Binds a cloud toy's point size to a slider and reports whether the toy currently has a cloud
 * view model. Each read of the private ViewModel property drops the event subscriptions in
 * _vmTokens and subscribes again to the view model's Refresh and Dispose events, so this bindable
 * refreshes whenever that view model does. PointSizeDisplay reads and writes CloudPointSize
 * through that same property.
 */
using System;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.DisplayProperties;
using UI.Localization;
using UI.BusinessLogic.Helpers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class ColoredCloudBindable : RefreshableVmBase
    {
        protected readonly IFacade _facade;

        public ColoredCloudBindable(IFacade facade, Func<CloudToy> toy)
        {
            _facade = facade;
            // Kept as a delegate so each call reaches whatever CloudToy it returns at that moment;
            // a null delegate is rejected, the facade is not checked.
            Toy = toy ?? throw new ArgumentNullException(nameof(toy));
        }

        public Func<CloudToy> Toy { get; }

        /// <summary>
        /// Handles from the latest ViewModel read; at most two are held, one per registered event.
        /// </summary>
        private readonly List<IDisposable> _vmTokens = new List<IDisposable>();
        private CloudToyViewModel ViewModel
        {
            get
            {
                // Releases the previous handles before registering new ones, so repeated reads do
                // not stack handlers on the view model.
                _vmTokens.ToList().ForEach(t => t?.Dispose());
                _vmTokens.Clear();

                CloudToyViewModel result = Toy().GetViewModel<CloudToyViewModel>();
                if (result != null)
                {
                    _vmTokens.Add(result.EventManager.Register(ToyVmEvent.Refresh, ProcessorRefresh));
                    // When the view model is disposed, every handle is released so nothing stays
                    // registered on it.
                    _vmTokens.Add(result.EventManager.Register(ToyVmEvent.Dispose, () =>
                    {
                        _vmTokens.ToList().ForEach(d => d?.Dispose());
                        _vmTokens.Clear();
                    }));
                }

                return result;
            }
        }
        /// <summary>
        /// Reading this also re-subscribes through ViewModel; false when the toy has no
        /// CloudToyViewModel.
        /// </summary>
        public bool HasData => ViewModel != null;

        private LengthIterator _pointSize;

        [Mapping.Property(Group.None, true, 0, "ToyLengthValueSlider")]
        public LengthIterator PointSizeDisplay
        {
            get
            {
                if (_pointSize == null)
                {
                    // Built on first read only; the range 0 to 0.1 with a fixed step of 0.001
                    // gives 100 steps end to end.
                    _pointSize = new LengthIterator(
                        _facade,
                        new LengthValue(
                            () => _facade,
                            () => Strings.Point_Size,
                            DisplayPropertyTooltip.None)
                        {
                            DataSource = () => ViewModel?.CloudPointSize,
                            MinValue = 0,
                            MaxValue = 0.1,
                            CommandWhenChanged = (value) => new SetViewModelPropertyCommand(
                                _facade,
                                ViewModel.GetPropOrField(nameof(CloudToyViewModel.CloudPointSize)),
                                Toy(),
                                toyVm => toyVm,
                                value),
                            VisibilityCheck = () => ViewModel != null
                        },
                        (value) =>
                        {
                            // Sets the value straight on the view model and reports a cosmetic
                            // change of the toy to the building.
                            ViewModel.CloudPointSize = value;
                            _facade.Building.OnToyCosmeticChange(Toy());
                        })
                    {
                        StepSizeFunction = (value) => 0.001
                    };
                }
                return _pointSize;

            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Raised after the base refresh so the UI re-reads whether a view model is present.
            RaisePropertyChanged(nameof(HasData));
        }

        protected override void OnDispose()
        {
            // Releases the handles before base disposal; a later Dispose event then finds an empty
            // list.
            _vmTokens.ToList().ForEach(t => t?.Dispose());
            _vmTokens.Clear();

            base.OnDispose();
        }
    }
}
