/*
 * Holds the count, spacing and direction for offset copies of a prototype toy, previews the copies
 * on a SketchPad over the main graphics pane, and creates them on Apply. SetToy supplies the
 * prototype. UpdateCopies then asks MakeOffsetCopiesCommand.MakeOffsetCopies for the copies under
 * the current OffsetSettings, wraps each copy in a toy view model and sketches them. Every display
 * value writes its backing field and calls ProcessorRefresh, which repeats UpdateCopies, so the
 * preview tracks each edit. Apply runs a MakeOffsetCopiesCommand with the same settings into the
 * destination cubby and closes the window, and Closing disposes the sketch pad.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.BusinessLogic.Behaviors;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    /// <summary>
    /// View model to store settings for making the proto toy offset copies and the offset copies
    /// that follow the prototype (generated during the process).
    /// Some options are visible only when it is "make section" instead of "make offset copies".
    /// </summary>
    public class MakeOffsetCopiesViewModel : ViewBoss
    {
        // Bool value for if we are making copies or set cuts
        private readonly bool _prototypeIsTheFirstCopy;

        // Holds a reference to the plane/prototype to be copied
        private PhysicalToy _prototypeToy;

        // Folder to copy offset copies and prototype into
        private readonly Cubby _destinationParentCubby;

        // Check to see if we want the offset to be positioned on the other side
        protected bool _reverseDirection;

        /// <summary>
        /// Owned by this view model and disposed in Closing; UpdateCopies replaces its sketched
        /// content on each refresh.
        /// </summary>
        private readonly SketchPad SketchPad;

        public override string Title => Strings.MakeOffsetCopies;

        /// <summary>
        /// The facade is taken from the destination cubby, so the cubby must not be null; the
        /// sketch pad is bound to the main graphics pane here.
        /// </summary>
        public MakeOffsetCopiesViewModel(Cubby destinationParentCubby, bool prototypeIsFirstCopy) : 
            base(new WindowParameters(null, false, null, true, true), null,
            facade: destinationParentCubby.GetFacade())
        {
            _destinationParentCubby = destinationParentCubby;
            _prototypeIsTheFirstCopy = prototypeIsFirstCopy;
            SketchPad = new SketchPad(Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane);
        }

        // Call to set the toy and let the view model compute the offset copies.
        public void SetToy(PhysicalToy prototypeToy)
        {
            // A null prototype is allowed and clears the preview. Otherwise a copy is kept, so
            // later changes to the caller's toy alter neither the preview nor the applied result.
            _prototypeToy = prototypeToy?.MakeCopy();

            UpdateCopies();
            // Apply's can-execute test depends on _prototypeToy, so it is re-evaluated whenever
            // the prototype changes.
            Apply.RaiseCanExecuteChangedOnUi();
        }

        // Initial number of copies
        private int _numCopies = 3;

        [Refreshable]
        public IntIterator NumCopiesDisplay
        {
            get
            {
                if (_numCopiesDisplay == null)
                {
                    // The field handler and the IntIterator callback both write _numCopies and
                    // refresh, so either path gives the same result; MinValue 1 is set on the
                    // field.
                    var display = new IntValue(() => Facade, () => Strings.Copies)
                                      {
                                          DataSource = () => _numCopies,
                                          CommandWhenChanged = (value) =>
                                              {
                                                  _numCopies = value;
                                                  ProcessorRefresh();
                                                  return null;
                                              },
                                          MinValue = 1
                                      };
                    _numCopiesDisplay = new IntIterator(Facade, display, value =>
                        {
                            _numCopies = value;
                            ProcessorRefresh();
                        });
                }
                return _numCopiesDisplay;
            }
        }

        // Initial offset in building units
        private double _zOffset = 0.25;

        [Refreshable]
        public LengthValue ZOffsetDisplay
        {
            get
            {
                if (_zOffsetDisplay == null)
                {
                    // The handler stores BuildingValue, the building-unit value, in _zOffset
                    // before the preview is rebuilt.
                    _zOffsetDisplay = new LengthValue(() => Facade, () => Strings.Spacing)
                        {
                            DataSource = () => _zOffset, OnUserChanged = () =>
                                {
                                    _zOffset = _zOffsetDisplay.BuildingValue;
                                    ProcessorRefresh();
                                    return null;
                                }
                        };
                }
                return _zOffsetDisplay;
            }
        }

        [Refreshable]
        public BoolValue ReverseDirectionDisplay
        {
            get
            {
                if (_reverseDirectionDisplay == null)
                {
                    _reverseDirectionDisplay = new BoolValue(() => Strings.Reverse);
                    // Reads the protected field, which a subclass may set directly, so the
                    // checkbox shows such a change after the next refresh.
                    _reverseDirectionDisplay.DataSource = () => _reverseDirection;
                    _reverseDirectionDisplay.OnUserChanged = () =>
                        {
                            _reverseDirection = _reverseDirectionDisplay.BuildingValue;
                            ProcessorRefresh();
                            return null;
                        };
                }
                return _reverseDirectionDisplay;
            }
        }


        // Update the internal copies based on the startingTransform, number, and offset of the model.
        protected void UpdateCopies()
        {
            if (_prototypeToy == null)
            {
                // Sketching an empty list removes any earlier preview instead of leaving stale
                // copies on screen.
                SketchPad.SketchViewModels(new List<IToyViewModel>());
                return;
            }

            // The same _prototypeIsTheFirstCopy flag goes to the Apply command, so the preview
            // matches what Apply creates.
            var offsetCopies = MakeOffsetCopiesCommand.MakeOffsetCopies(_prototypeToy, OffsetSettings,
                        _prototypeIsTheFirstCopy);

            // Create a list of view models from these toys and draw them.
            var vms = CreateViewModelsForToys(offsetCopies, Facade);
            SketchPad.SketchViewModels(vms);
        }
        // Return view models for the provided toys
        private static List<IToyViewModel> CreateViewModelsForToys(IEnumerable<PhysicalToy> toys,
            IFacade facade)
        {
            // Builds one view model per toy, in the order the copies were returned; ToList
            // materializes them before sketching.
            return toys.Select(toy => ToyViewModelFactory.CreateNewToyVm(toy, facade)).ToList();
        }

        private AsyncDelegateCommand _applyCommand;
        private IntIterator _numCopiesDisplay;
        private LengthValue _zOffsetDisplay;
        private BoolValue _reverseDirectionDisplay;

        public AsyncDelegateCommand Apply
        {
            get
            {
                if (_applyCommand == null)
                {
                    // Runs with a fresh OffsetSettings snapshot and the copied prototype. The
                    // window closes only after Run completes, so an exception from Run leaves it
                    // open; the command can execute only while a prototype is set.
                    _applyCommand = new AsyncDelegateCommand(async (_) =>
                        {
                            var apply =
                                new MakeOffsetCopiesCommand(Facade, _prototypeToy, OffsetSettings,
                                    _prototypeIsTheFirstCopy, null, this._destinationParentCubby);
                            await apply.Run();
                            ForceClose();
                        }, o => _prototypeToy != null);
                }
                return _applyCommand;
            }
        }

        /// <summary>
        /// Returns a new command on each read; it closes the window without applying anything.
        /// </summary>
        public System.Windows.Input.ICommand Cancel => new DelegateCommand(Close);

        void Close()
        {
            ForceClose();
        }

        public OffsetCopySettings OffsetSettings
        {
            get
            {
                // Built fresh on each read from the current fields, and StartingTransform is null
                // when there is no prototype. The offset is a pure translation along Z: with
                // _zOffset 0.25 it is (0, 0, 0.25), or (0, 0, −0.25) when _reverseDirection is
                // true.
                var settings = new OffsetCopySettings
                                   {
                                       NumberOfCopies = _numCopies,
                                       StartingTransform = _prototypeToy?.Transform,
                                       OffsetTransform = new NTransform(new NVector(0, 0, _zOffset * (_reverseDirection ? -1 : 1)))
                                   };
                return settings;
            }
        }

        // clean up sketch pad.
        public override bool Closing()
        {
            // Releases the sketch pad with the window before the base close logic runs; the null
            // check covers a pad that was never created.
            SketchPad?.Dispose();
            return base.Closing();
        }

        public override void ProcessorRefresh()
        {
            // The base refresh runs first, then the copies are recomputed from the current fields
            // and redrawn.
            base.ProcessorRefresh();
            UpdateCopies();
        }
    }
}
