/*
 * Backend model of a calibration, loaded from and written back to the data-layer Calibration. The
 * loading constructor copies the plain values, hands the input ids and the workspace and machine
 * ids to the converter as references, and builds owned parameter items. Convert reverses this:
 * inputs, workspace and machine are stored as ids, and parameters as converted objects.
 * OnPropertyChanged and OnListChanged apply incoming changes to the fields and lists, and a change
 * to Settings or to a dependency schedules an update through the model manager. Initialization,
 * deletion and tree walks are passed on to the Inputs and Parameters collections.
 */
using System;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Machines;
using FennoVan.Backend.Model.Workspaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Calibrations;
using FennoVan.Core.Data.Calibrations.Parameters;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Calibrations
{
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Calibration))]
    public class Calibration : Item, IMeasurable
    {
        /// <summary>
        /// Starts as a fresh settings object, so a new calibration does not begin with null
        /// settings; the loading constructor replaces it with whatever the data item holds.
        /// </summary>
        private CalibrationSettings _settings = new CalibrationSettings();
        private CalibrationResult _result;
        private readonly DependencyProperty _workspace;
        private readonly DependencyProperty _machine;
        private bool _isActive;

        internal Calibration(IModelManager modelManager) : base(modelManager)
        {
            Inputs = new ObservableInputsCollection(this, nameof(Inputs), modelManager);
            Parameters = new ObservableCollection(this, nameof(Parameters), modelManager);
            _workspace = new DependencyProperty(this, nameof(Workspace),false);
            _machine = new DependencyProperty(this, nameof(Machine),false);
        }

        internal Calibration(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            Inputs = new ObservableInputsCollection(this, nameof(Inputs), modelManager);
            Parameters = new ObservableCollection(this, nameof(Parameters), modelManager);
            _workspace = new DependencyProperty(this, nameof(Workspace), false);
            _machine = new DependencyProperty(this, nameof(Machine), false);
            // When item is not a data-layer Calibration, only the base state and the empty
            // collections are set up, and the settings keep their default.
            if (!(item is FennoVan.Core.Data.Calibrations.Calibration dataItem))
                return;

            _settings = dataItem.Settings;
            _result = dataItem.Result;
            _isActive = dataItem.IsActive;

            // Inputs are stored in the data as ids only, so each id is registered with the
            // converter against the collection instead of being created here.
            foreach (var id in dataItem.Inputs)
            {
                converter.RegisterReference(Inputs, id);
            }

            // Parameters are owned, so each one is built into a full model item and added with
            // AddOnLoad.
            foreach (var param in dataItem.Parameters)
            {
                Parameters.AddOnLoad(converter.Create<Item>(param));
            }

            // The workspace and machine ids are registered against their dependency properties in
            // the same way as the inputs.
            converter.RegisterReference(_workspace, dataItem.Workspace);
            converter.RegisterReference(_machine, dataItem.Machine);
        }

        public override string DefaultName => "Calibration";

        public ObservableInputsCollection Inputs { get; }

        public ObservableCollection Parameters { get; }

        public CalibrationSettings Settings
        {
            get => _settings;
            set => Set(ref _settings, value);
        }

        public CalibrationResult Result
        {
            get => _result;
            set => Set(ref _result, value);
        }

        public Workspace Workspace
        {
            get => _workspace.Get<Workspace>();
            set => _workspace.SetAndNotify(value);
        }

        public Machine Machine
        {
            get => _machine.Get<Machine>();
            set => _machine.SetAndNotify(value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => Set(ref _isActive, value);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            // Fills the data item and then calls the base conversion; for any other data type only
            // the base part is written.
            var dataItem = item as FennoVan.Core.Data.Calibrations.Calibration;

            if (dataItem != null)
            {
                dataItem.Settings = Settings;
                dataItem.Result = Result;
                // A missing workspace or machine is written as a null id.
                dataItem.Workspace = Workspace?.Id;
                dataItem.Machine = Machine?.Id;
                dataItem.IsActive = IsActive;

                foreach (var model in Inputs)
                {
                    dataItem.Inputs.Add(model.Id);
                }

                foreach (var model in Parameters)
                {
                    // Each parameter item is converted as CalibrationParameters, matching the full
                    // objects read by the loading constructor.
                    dataItem.Parameters.Add(converter.Convert<CalibrationParameters>(model));
                }
            }

            base.Convert(converter, item);
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override void OnInitializing(bool publish)
        {
            // Only Parameters is initialized, and it runs before the base; Inputs is not passed
            // the publish flag here.
            Parameters.InitializeInternal(publish);
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Inputs.DeleteInternal();
            Parameters.DeleteInternal();
            base.OnDeleting();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Inputs.IterateTopDown(actionOnItem);
            Parameters.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Inputs.IterateTreeTopDown(actionOnItem);
            Parameters.IterateTreeTopDown(actionOnItem);
        }

        internal override void OnDependencyChanged()
        {
            // Any dependency change queues this calibration for an update before the base handling
            // runs.
            ModelManager.ScheduleUpdate(this);

            base.OnDependencyChanged();
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // A new Settings value is stored and also schedules an update; Result and IsActive
                // are only stored.
                case nameof(Settings):
                    _settings = (CalibrationSettings)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(Result):
                    _result = (CalibrationResult)newValue;
                    break;
                case nameof(IsActive):
                    _isActive = (bool)newValue;
                    break;
                case nameof(Workspace):
                    // The incoming value is a key; if it is not a BfKey or cannot be resolved, the
                    // current workspace is kept. Set is used here, not SetAndNotify.
                    if (ModelManager.TryResolve(newValue as BfKey, out Workspace workspace))
                        _workspace.Set(workspace);
                    break;
                case nameof(Machine):
                    if (ModelManager.TryResolve(newValue as BfKey, out Machine machine))
                        _machine.Set(machine);
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Both names are checked separately, and the base always sees the message too.
            if (listName == Inputs.ListName)
                Inputs.HandleListChanged(listMessage);

            if (listName == Parameters.ListName)
                Parameters.HandleListChanged(listMessage);

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Inputs.ListName)
                return Inputs;

            if (listName == Parameters.ListName)
                return Parameters;

            return base.GetListByName(listName);
        }
    }
}
