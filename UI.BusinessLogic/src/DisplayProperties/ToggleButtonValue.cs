/*
 * A button holding an on/off State that refresh reloads from DataSource. A change made outside
 * refresh runs the user-click command when one is supplied. StateChanged and the State
 * notification fire on every actual change, including changes made by refresh.
 */
using GARSALIA.Data.Framework;
using System;
using UI.Interfaces.Commands.Base;
using UI.Settings;

namespace UI.BusinessLogic.DisplayProperties
{  
    public class ToggleButtonValue : ButtonValue
    {
        public ToggleButtonValue(Func<string> label, Func<string> buttonLabel, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left)
            :base(label, buttonLabel, tooltip, horizontalAlignment)
        {
        }

        protected bool _state;
        private Func<bool> _dataSource;

        public virtual bool State
        {
            get { return _state; }
            set
            {
                if (value == _state) return;

                _state = value;
                StateChanged?.Invoke(_state);
                RaisePropertyChanged(nameof(State));
                // Changes coming from refresh are announced but run no command.
                if (InRefresh)
                    return;

                var tempToken = OnUserClicked?.Invoke();
                if (tempToken == null)
                    return;
                UpdateCommandDescriptionIfNeeded(tempToken);
                tempToken.Run();
            }
        }

        /// <summary>
        /// With no delegate set, refresh reads back the current state and so changes nothing;
        /// assigning a delegate calls ProcessorRefresh at once.
        /// </summary>
        public Func<bool> DataSource { private get { return _dataSource ?? (() => _state); } set { _dataSource = value; ProcessorRefresh(); } }

        public virtual Action<bool> StateChanged { get; set; }

        protected override void OnRefresh()
        {
            State = DataSource();
            base.OnRefresh();
        }

        private void OnCanceled()
        {
            if (State)
            {
                State = false;
            }
        }
    }
}
