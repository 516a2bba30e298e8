/*
 * Edits a color that is shown as a UI color object but stored as a System.Drawing.Color,
 * converting each way through the injected IColorService. OnRefresh writes the converted data into
 * DisplayValue, which runs no command. PickerColor, the value the picker edits, also runs the
 * command from OnUserChanged. Between OnDragStarted and OnDragEnded, the Dragging flag makes
 * picker changes call RunDoOnly, and the drag end runs the command from DragCompleted in full.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Core;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.DisplayProperties
{
    public class ColorValue : EditableDataValue<System.Drawing.Color, System.Drawing.Color>
    {
        private object _displayValue;
        protected bool _isPaletteOpen;

        /// <param name="showAlpha">Determines if Alpha property should show in control, </param>
        public ColorValue (bool showAlpha,Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None) : base(label, tooltip)
        {
            ShowAlpha = showAlpha;
        }

        public bool ShowAlpha { get; protected set; }

        /// <summary>
        /// Building value needs to be a drawing color to presently be directly assigned to values in the database.
        /// </summary>
        public override System.Drawing.Color BuildingValue
        {
            // Converted again on every read, so it follows the current DisplayValue.
            get { return GarsaliaLightVmBase.Injector.GetInstance<IColorService>().FromMediaColor(DisplayValue); }
        }


        public object DisplayValue
        {
            get { return _displayValue; }
            set
            {
                if (value == _displayValue) return;
                _displayValue = value;
                // PickerColor returns DisplayValue, so both bindings are notified.
                RaisePropertyChanged(nameof(PickerColor));
                RaisePropertyChanged(nameof(DisplayValue));
            }
        }
        public object PickerColor
        {
            get { return DisplayValue; }
            set
            {
                if (value == DisplayValue) return;

                // The display value is stored before the command is requested, so a factory that
                // reads BuildingValue sees the new color.
                DisplayValue = value;

                var cmd = OnUserChanged.Invoke();
                if (cmd == null)
                    return;
                // While dragging, each step calls RunDoOnly and skips the description update; a
                // full Run is left to the DragCompleted command at the drag end.
                if (Dragging) 
                {
                    cmd.RunDoOnly();
                    return;
                }
                UpdateCommandDescriptionIfNeeded(cmd);
                cmd.Run();
            }
        }

        protected override void OnRefresh()
        {
            var colorData = DataSource();
            // Writing DisplayValue rather than PickerColor keeps a refresh from running a user
            // command.
            DisplayValue = GarsaliaLightVmBase.Injector.GetInstance<IColorService>().FromDrawingColor(colorData);

            base.OnRefresh();
        }

        public Func<UI.Interfaces.Commands.Base.ICommandBase> DragCompleted { get; set; }

        /// <summary>
        /// DragStarted is called when the Drag operation starts on the slider.
        /// </summary>
        public Action DragStarted { get; set; }

        public Action PaletteOpened { get; set; }
        public Action PaletteClosed { get; set; }

        public bool Dragging { get; protected set; }

        public ICommand OnDragStarted
        {
            get
            {
                // A new command is built on every read; Dragging is set before DragStarted runs,
                // so the callback already sees the drag state.
                return new DelegateCommand(() =>
                {
                    Dragging = true;
                    DragStarted?.Invoke();
                });
            }
        }

        public ICommand OnDragEnded
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cleared before DragCompleted is asked for its command, so later picker
                    // changes run full commands again.
                    Dragging = false;

                    var command = DragCompleted?.Invoke();

                    if (command == null)
                        return;

                    UpdateCommandDescriptionIfNeeded(command);
                    command.Run();
                });
            }
        }

        public virtual bool IsPaletteOpen
        {
            get { return _isPaletteOpen; }
            set
            {
                // Callbacks fire only on an actual change, after the notification.
                if (value == _isPaletteOpen)
                    return;

                _isPaletteOpen = value;
                RaisePropertyChanged(nameof(IsPaletteOpen));

                if (_isPaletteOpen)
                {
                    PaletteOpened?.Invoke();
                }
                else
                {
                    PaletteClosed?.Invoke();
                }
            }
        }
    }
}
