/*
 * Holds the GD&T options for one profile plus a global toggle for extracting GD&T from CAD, and
 * binds them to a dialog. The evaluation method is read from and written to the injected
 * IGDTProfile. The extract toggle goes straight to the shared
 * OverwriteSettingsProfile<GDTSettings> instance. BeginEdit snapshots only the evaluation method,
 * and CancelEdit writes that snapshot back, so the two must be called in that order.
 * ProcessorRefresh re-announces the evaluation method, so the dialog also picks up changes made to
 * the profile outside the setter.
 */
using System.Windows.Input;
using GARSALIA.GDT;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Dialog
{
    public class GDTOptionsViewModel: ViewModelBase
    {
        /// <summary>
        /// Evaluation method saved by BeginEdit. It is null whenever no edit is in progress.
        /// </summary>
        private GDTEvaluationMethods? _storeValues;

       
        public GDTOptionsViewModel(IGDTProfile profile, bool showDefaultSettings)
            : base(true, true, true, true)
        {
            Settings = profile;
            ShowDefaultSettings = showDefaultSettings;
        }
        public bool ShowDefaultSettings { get; }

        public void BeginEdit()
        {
            _storeValues = Settings.GDTEvaluationMethod;
        }

        public void CancelEdit()
        {
            // Needs a prior BeginEdit. If _storeValues is null, .Value throws
            // InvalidOperationException. This writes to Settings directly rather than through
            // GdtEvaluationMethod, so no PropertyChanged is raised here.
            Settings.GDTEvaluationMethod = _storeValues.Value;
            _storeValues = null;
        }

        /// <summary>
        /// Each get builds a new command. When run, it opens the default GDT options dialog and
        /// awaits it.
        /// </summary>
        public static ICommand OnShowDefaultUnitsView
        {
            get
            {
                return new AsyncDelegateCommand(async _ =>
                {
                    await new DefaultGdtOptionsViewModel().Show();
                });
            }
        }

        private IGDTProfile Settings { get; }

        [Refreshable]
        public BoolValue EnableGDTExtractDisplay => _enableGDTExtract ??
                                                    (_enableGDTExtract =
                                                        new BoolValue(() =>
                                                            Localization.Strings
                                                                .ExtractGdtFromCAD)
                                                        {
                                                            DataSource =
                                                                () =>
                                                                    OverwriteSettingsProfile<GDTSettings>.Instance
                                                                        .EnableGDTExtract,
                                                            OnUserChanged = () =>
                                                            {
                                                                // The user's value is written to the global
                                                                // GDTSettings instance, not to the injected profile,
                                                                // so BeginEdit and CancelEdit do not cover it.
                                                                OverwriteSettingsProfile<GDTSettings>.Instance
                                                                        .EnableGDTExtract =
                                                                    _enableGDTExtract.BuildingValue;
                                                                return null;
                                                            },
                                                        });
        private BoolValue _enableGDTExtract;

        public GDTEvaluationMethods GdtEvaluationMethod
        {
            get => Settings.GDTEvaluationMethod;
            set
            {
                // Skipping equal values keeps a binding that writes back the current value from
                // raising a redundant change notification.
                if (value == Settings.GDTEvaluationMethod)
                    return;
                Settings.GDTEvaluationMethod = value;
                RaisePropertyChanged(nameof(GdtEvaluationMethod));
            }
        }

        /// <summary>
        /// The value lives in Settings, which can change without this setter (CancelEdit, for
        /// example), so a refresh re-raises it for the view.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(GdtEvaluationMethod));
        }
    }
}
