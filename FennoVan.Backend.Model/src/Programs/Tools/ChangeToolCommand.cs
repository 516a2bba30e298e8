/*
 * Command naming a tool and a robot, both held as DependencyProperty references. Loading gives
 * both stored keys to the converter, Convert writes both Ids, and property messages resolve either
 * key through the model manager. Changing the tool, whether through the setter or a resolved
 * message, also schedules this command for an update; changing the robot schedules nothing. Accept
 * hands the command to an IUpdateVisitor as a ChangeToolCommand.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Machines;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Backend.Model.Tools;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Tools
{
    [TypeMapping(typeof(Core.Data.Programs.Tools.ChangeToolCommand))]
    public class ChangeToolCommand : Command
    {
        readonly DependencyProperty _tool;
        readonly DependencyProperty _robot;

        internal ChangeToolCommand(IModelManager modelManager)
            : base(modelManager)
        {
            _tool = new DependencyProperty(this, "Tool", true);
            _robot = new DependencyProperty(this, "Robot", true);
        }

        internal ChangeToolCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _tool = new DependencyProperty(this, "Tool", true);
            _robot = new DependencyProperty(this, "Robot", true);

            if (!(item is Core.Data.Programs.Tools.ChangeToolCommand changeTool)) return;

            // Both keys are registered even when one is absent from the data item.
            converter.RegisterReference(_tool, changeTool.Tool);
            converter.RegisterReference(_robot, changeTool.Robot);
        }

        #region Overrides of Item

        public override string DefaultName => "Change Tool Cmd";

        #endregion

        #region Properties

        public Tool Tool
        {
            get => _tool.Get<Tool>();
            set
            {
                // Only the tool change schedules an update; the Robot setter below does not.
                _tool.SetAndNotify(value);
                ModelManager.ScheduleUpdate(this);
            }
        }

        public Robot Robot
        {
            get => _robot.Get<Robot>();
            set => _robot.SetAndNotify(value);
        }

        #endregion

        #region Visitor

        public override void Accept(IUpdateVisitor visitor)
        {
            // Because this is typed as ChangeToolCommand, overload resolution picks the visitor's
            // Visit for this type.
            visitor.Visit(this);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Both the tool key and the robot key are written to the data item here.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Tools.ChangeToolCommand cmd)
            {
                cmd.Tool = Tool?.Id;
                cmd.Robot = Robot?.Id;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Tool":
                    // An unresolved key changes nothing and schedules no update; a resolved tool
                    // is stored with Set and then scheduled, the same as the setter.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Tool tool))
                    {
                        _tool.Set(tool);
                        ModelManager.ScheduleUpdate(this);
                    }
                    break;

                case "Robot":
                    // A resolved robot is stored without scheduling an update; an unresolved key
                    // leaves the current robot.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Robot robot))
                    {
                        _robot.Set(robot);
                    }
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
