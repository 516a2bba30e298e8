/*
 * Shows the error set of an IFitDetailsBindable holder as a filtered collection view, lets the
 * user delete the entities behind selected error items, and closes itself when an
 * OnFacadeCloseReportErrorSet event names its holder. Setting FacadeHolder rebuilds the view,
 * clears the selection and requests a refresh. Selection is kept in the static
 * ErrorItemWrapper.SelectedItems collection. The event subscription is released when the view
 * model is unloaded.
 */
using System;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Settings;

namespace UI.WpfCore.ViewModels
{
    [Export]
    public class ErrorSetChartViewModel : ViewBoss
    {
        public string ChartTitle { get; set; } = Strings.Error_Set;
        private IDisposable _closeToken;
        private ListCollectionView _errorItems;
        private UI.Interfaces.Data.IFitDetailsBindable _facadeHolder;

        public override string Title { get; } = Strings.Error_Set;

        public override bool CanResize { get; } = true;

        [ImportingConstructor]
        public ErrorSetChartViewModel() : base(new WindowParameters(null, false, null, true, true), null, true, true, true, true, null)
        {
            // The true argument keeps a strong reference to this handler in the Prism event until
            // _closeToken is disposed. The holder is matched by reference.
            _closeToken = Aggregator.GetEvent<OnFacadeCloseReportErrorSet>().Subscribe(err =>
            {
                if(FacadeHolder == err)
                    ForceClose();
            }, true);
        }

        public bool CanDeleteAnyErrorItems
        {
            get
            {
                // A null holder or null Errors gives false. Errors must be a CollectionValue of
                // ErrorItemWrapper for the cast to work.
                var pc = ((CollectionValue<ErrorItemWrapper>)FacadeHolder?.Errors);
                if (pc == null)
                {
                    return false;
                }

                return pc.Items.Any(e => e.GetDeleteCommand != null);
            }
        }

        /// <summary>
        /// This exposes a static collection reached through the type, so every instance of this
        /// view model sees the same selection.
        /// </summary>
        public SafeObservableCollection<ErrorItemWrapper> SelectedDataPoints => ErrorItemWrapper.SelectedItems;

        public ListCollectionView ErrorItems
        {
            get { return _errorItems; }
            private set
            {
                // Assigning the same view again raises no notification.
                if (value == _errorItems)
                    return;

                _errorItems = value;
                RaisePropertyChanged();
            }
        }

        public Interfaces.Data.IFitDetailsBindable FacadeHolder
        {
            get { return _facadeHolder; }
            set
            {
                _facadeHolder = value;
                if (_facadeHolder == null)
                {
                    ErrorItems = null;   
                }
                else
                {
                    // The view is built over the holder's items and hides any wrapper whose
                    // IsVisible is false.
                    ErrorItems = new ListCollectionView( ((CollectionValue<ErrorItemWrapper>)_facadeHolder.Errors).Items)
                    {
                        Filter = e => ((ErrorItemWrapper) e).IsVisible
                    };
                }
                // Switching holders clears any selection left from the previous error set before
                // the refresh is requested.
                DeselectAll();
                Facade.RequestRefresh(this);
            }
        }

        public override bool Closing()
        {
            FacadeHolder.ClosedErrorChartDialog = true;
            return true;
        }

        public ICommand SaveAsImage
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    new SaveErrorChartAsImageViewModel(FacadeHolder).ShowAndForget();
                });
            }
        }

        public string EmptyContentString => Strings.No_Data;

        public async Task DeleteSelectedPoints()
        {
            // Count covers only visible items, but the selection is read from SourceCollection.
            // Selected items that the filter hides are therefore still deleted.
            if ((ErrorItems?.Count ?? 0) > 0)
            {
                var selectedErrorItems = ErrorItems.SourceCollection.OfType<ErrorItemWrapper>()
                    .Where(errorWrapper => errorWrapper.IsSelected).ToList();
                
                var deleteCommands = selectedErrorItems
                    .Where(errorWrapper => errorWrapper.GetDeleteCommand != null)
                    .Select(errorWrapper => errorWrapper.GetDeleteCommand).ToList();
                // The selection is cleared before the delete runs, whether or not any command is
                // found.
                DeselectAll();
                if (deleteCommands.Count > 0)
                {
                    // Distinct removes entities shared between items, so two selected items that
                    // both reference one entity pass it to DeleteCommand once.
                    var allCubbiesToDelete = deleteCommands.SelectMany(cmd => cmd.CubbiesToDelete);
                    var deleteCmd = new DeleteCommand(Facade, allCubbiesToDelete.Distinct(), DeletionMode.DeleteAll);
                    await deleteCmd.Run();
                }
                else if (selectedErrorItems.Any())
                {
                    // This throws only when items were selected but none of them could be deleted.
                    // With nothing selected, the method does nothing.
                    throw new InvalidOperationException(
                        $"None of the selected ErrorItems had associated entities to delete.");
                }
            }
        }

        public async void DeselectAll()
        {
            // The loop works on a copy, so changes to SelectedItems while the flags are cleared
            // cannot disturb it. The shared collection is then emptied.
            ErrorItemWrapper.SelectedItems.ToList().ForEach(d => { d.IsSelected = false; });
            SelectedDataPoints.Clear();
        }

        public int LengthDecimalsDisplayed => Facade.Settings.UnitsProfile.LengthDecimalsDisplayed;

        public override bool SizeToContentManual => false;
        
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // These computed properties raise no change of their own, so each processor refresh
            // re-raises them.
            RaisePropertyChanged(nameof(CanDeleteAnyErrorItems));
            RaisePropertyChanged(nameof(LengthDecimalsDisplayed));
        }

        public override void Unload()
        {
            Dispose();
            base.Unload();
        }

        protected override void OnDispose()
        {
            // Disposing the token ends the subscription, so the holder-close event can no longer
            // call ForceClose on this instance.
            _closeToken?.Dispose();
            base.OnDispose();
        }
    }
}
