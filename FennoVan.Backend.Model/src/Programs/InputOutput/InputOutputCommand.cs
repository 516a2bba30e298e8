/*
 * Shared base for commands that carry a robot reference, an integer index and a boolean state.
 * Loading from a data item gives the robot key to the converter and copies the index and state.
 * Convert writes the robot Id, the index and the state into the data item before the base command
 * adds its own fields. OnPropertyChanged applies incoming changes by name and resolves a robot key
 * through the model manager. ReadInputCommand and WriteOutputCommand add only their data mapping
 * and default names.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Machines;
using FennoVan.Backend.Model.Programs.Commands;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.InputOutput
{
    [TypeMapping(typeof(Core.Data.Programs.InputOutput.InputOutputCommand))]
    public abstract class InputOutputCommand : Command
    {
        readonly DependencyProperty _robot;
        bool _state;
        int _index;

        internal InputOutputCommand(IModelManager modelManager)
            : base(modelManager)
        {
            _robot = new DependencyProperty(this, "Robot", true);
        }

        internal InputOutputCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _robot = new DependencyProperty(this, "Robot", true);

            // A data item of another type leaves the robot unset, State false and Index 0.
            if (!(item is Core.Data.Programs.InputOutput.InputOutputCommand ioCmd)) return;

            // A missing robot key skips registration, so the reference stays empty rather than
            // being tied to a null key.
            if (ioCmd.Robot != null)
                converter.RegisterReference(_robot, ioCmd.Robot);
            _state = ioCmd.State;
            _index = ioCmd.Index;
        }

        #region Overrides of Item

        public override string DefaultName => "Input Output";

        #endregion

        #region Properties

        public BaseRobot Robot
        {
            get => _robot.Get<BaseRobot>();
            set => _robot.SetAndNotify(value);
        }

        public bool State
        {
            get => _state;
            set => Set(ref _state, value, nameof(State));
        }

        public int Index
        {
            get => _index;
            set => Set(ref _index, value, nameof(Index));
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.InputOutput.InputOutputCommand ioCmd)
            {
                // A null Robot is written as a null key.
                ioCmd.Robot = Robot?.Id;
                ioCmd.Index = Index;
                ioCmd.State = State;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Robot):
                    // The change arrives as a key: anything that is not a BfKey reaches TryResolve
                    // as null, and an unresolved key leaves the current robot in place.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out BaseRobot robot))
                        _robot.SetAndNotify(robot);
                    break;

                case nameof(State):
                    // Unboxing cast, so a null or non-bool value throws here; the field is written
                    // directly, not through Set.
                    _state = (bool) newValue;
                    break;

                case nameof(Index):
                    // Same unboxing rule: the new value must be a boxed int.
                    _index = (int)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
