using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using GARSALIA.Instruments.AddInView;
using MetroFramework.Controls;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    /// <summary>
    /// The simulator's main window, opened by PopMainGui. It holds the state the add-in asks for
    /// (probing or scanning mode, current probing profile, point-scan rates, condition sent with
    /// general status messages) and plays the instrument's controls: the four probe buttons, the
    /// scanner switch, the scan options, a weather change and status messages to the host.
    /// The add-in calls in from the host's threads: the getters read plain fields, control
    /// updates are posted to the window's thread, and showing, hiding and disposing run there.
    /// The window lives on the add-in's dispatcher thread (PopMainGui is marshalled to it).
    /// </summary>
    public class FakeInstrumentForm : GarsaliaForm, IFakeInstrumentForm
    {
        public enum econdition
        {
            waitingForController, completedController, error, precondition, warning, warningDontUnpopOnReady, information, disconnected
        }

        private FakeInstrumentAddIn _owner;
        private volatile bool _probingMode = true;
        private volatile string _probingAc = "Single Point";
        private volatile int _ptsPerSecond = 2000;
        private volatile int _ptsPerPacket = 100;
        private econdition _condition = econdition.waitingForController;
        private bool _settingProfile;

        private readonly MetroRadioButton _probingRadio = new MetroRadioButton { Text = "Probing", Checked = true, ForeColor = Color.White };
        private readonly MetroRadioButton _scanningRadio = new MetroRadioButton { Text = "Scanning", ForeColor = Color.White };
        private readonly ComboBox _profileCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label _targetLabel = new Label { Text = "Target: none", AutoSize = true, ForeColor = Color.White };
        private readonly NumericUpDown _ptsPerSecondBox = new NumericUpDown { Minimum = 1, Maximum = 100000 };
        private readonly NumericUpDown _ptsPerPacketBox = new NumericUpDown { Minimum = 1, Maximum = 100000 };
        private readonly CheckBox _scannerOnBox = new CheckBox { Text = "Scanner on", AutoSize = true };
        private readonly CheckBox _oneLinePerPacketBox = new CheckBox { Text = "1 scan line per packet", AutoSize = true };
        private readonly CheckBox _updatesOnlyBox = new CheckBox { Text = "Scan updates only", AutoSize = true };
        private readonly CheckBox _varyLineBox = new CheckBox { Text = "Vary points per line", AutoSize = true };
        private readonly ComboBox _conditionCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _messageBox = new TextBox();

        public FakeInstrumentForm(FakeInstrumentAddIn owner)
        {
            Text = "Fake Instrument";
            ClientSize = new Size(380, 470);
            StartPosition = FormStartPosition.CenterScreen;

            var y = 70;
            _probingRadio.SetBounds(20, y, 100, 24);
            _scanningRadio.SetBounds(130, y, 100, 24);
            _probingRadio.CheckedChanged += (s, e) => _probingMode = _probingRadio.Checked;
            Controls.Add(_probingRadio);
            Controls.Add(_scanningRadio);

            y += 34;
            AddLabel("Profile", 20, y);
            _profileCombo.SetBounds(140, y, 210, 24);
            _profileCombo.SelectedIndexChanged += OnProfileChosen;
            Controls.Add(_profileCombo);

            y += 32;
            _targetLabel.Location = new Point(20, y);
            Controls.Add(_targetLabel);

            y += 28;
            AddLabel("Points per second", 20, y);
            _ptsPerSecondBox.SetBounds(140, y, 100, 24);
            _ptsPerSecondBox.Value = _ptsPerSecond;
            _ptsPerSecondBox.ValueChanged += (s, e) => _ptsPerSecond = (int)_ptsPerSecondBox.Value;
            Controls.Add(_ptsPerSecondBox);

            y += 30;
            AddLabel("Points per packet", 20, y);
            _ptsPerPacketBox.SetBounds(140, y, 100, 24);
            _ptsPerPacketBox.Value = _ptsPerPacket;
            _ptsPerPacketBox.ValueChanged += (s, e) => _ptsPerPacket = (int)_ptsPerPacketBox.Value;
            Controls.Add(_ptsPerPacketBox);

            y += 36;
            for (int i = 1; i <= 4; i++)
            {
                int buttonId = i;
                var button = new Button { Text = "Button " + i, FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
                button.SetBounds(20 + (i - 1) * 85, y, 80, 28);
                button.Click += (s, e) => _owner?.SimulateButtonPress(buttonId, "");
                Controls.Add(button);
            }

            y += 40;
            AddCheckBox(_scannerOnBox, 20, y, (s, e) =>
            {
                var scanner = _owner?._scanning as FakeScanning;
                if (_scannerOnBox.Checked)
                    scanner?.OnScannerSwitchedOn();
                else
                    scanner?.OnScannerSwitchedOff();
            });
            AddCheckBox(_varyLineBox, 190, y, (s, e) => { if (_owner != null) _owner.varyNumberOfPtsPerScanLine = _varyLineBox.Checked; });
            y += 26;
            AddCheckBox(_oneLinePerPacketBox, 20, y, (s, e) => { if (_owner != null) _owner.send1ScanLinePerPacket = _oneLinePerPacketBox.Checked; });
            AddCheckBox(_updatesOnlyBox, 190, y, (s, e) => { if (_owner != null) _owner.sendScanUpdatesOnly = _updatesOnlyBox.Checked; });

            y += 36;
            AddLabel("Condition", 20, y);
            _conditionCombo.SetBounds(140, y, 210, 24);
            _conditionCombo.Items.AddRange(Enum.GetNames(typeof(econdition)));
            _conditionCombo.SelectedIndex = (int)_condition;
            _conditionCombo.SelectedIndexChanged += (s, e) => _condition = (econdition)_conditionCombo.SelectedIndex;
            Controls.Add(_conditionCombo);

            y += 30;
            _messageBox.SetBounds(20, y, 330, 24);
            Controls.Add(_messageBox);

            y += 32;
            AddButton("Send Status", 20, y, () => _owner?.SendGeneralStatusMsg(_messageBox.Text));
            AddButton("Abort", 130, y, () => _owner?.SendHUDStatusMsg(hudStatusType.measureStopped, "Aborted"));
            AddButton("Weather", 240, y, () => _owner?.FakeWeatherConditionsChange());

            SetOwner(owner);
            PumpOnMonoDispatcher();
        }

        /// <summary>
        /// Takes the add-in whose controls the window plays and lists its probing profiles; the
        /// starting condition is waitingForController.
        /// </summary>
        public void SetOwner(FakeInstrumentAddIn owner)
        {
            _owner = owner;
            CurrentCondition = econdition.waitingForController;
            var probing = owner?._probing as FakeProbing;
            if (probing == null)
                return;
            var names = probing.GetAcquisitionProfiles().acs.Select(a => a.name).ToArray();
            var scanner = _owner._scanning != null;
            var flags = new[] { owner.varyNumberOfPtsPerScanLine, owner.send1ScanLinePerPacket, owner.sendScanUpdatesOnly };
            OnUi(() =>
            {
                _profileCombo.Items.Clear();
                _profileCombo.Items.AddRange(names);
                ShowProfile();
                _scannerOnBox.Enabled = scanner;
                _varyLineBox.Checked = flags[0];
                _oneLinePerPacketBox.Checked = flags[1];
                _updatesOnlyBox.Checked = flags[2];
            });
        }

        public bool IsInProbingMode()
        {
            return _probingMode;
        }

        public string GetCurrentProbingAc()
        {
            return _probingAc;
        }

        public void SetCurrentProbingAc(string acName)
        {
            _probingAc = acName;
            OnUi(ShowProfile);
        }

        public void OnTargetSelected(double rad, string name, TargetAttributes tAtt)
        {
            var text = "Target: " + name + " (" + rad.ToString("0.###") + " mm, " + tAtt?.targType + ")";
            OnUi(() => _targetLabel.Text = text);
        }

        public econdition CurrentCondition
        {
            get { return _condition; }
            set
            {
                _condition = value;
                OnUi(() => _conditionCombo.SelectedIndex = (int)value);
            }
        }

        public int GetProbeScanPtsPerSecond()
        {
            return _ptsPerSecond;
        }

        public int GetProbeScanPtsPerPacket()
        {
            return _ptsPerPacket;
        }

        void IFakeInstrumentForm.Show()
        {
            OnUiWait(Show);
        }

        void IFakeInstrumentForm.Hide()
        {
            OnUiWait(Hide);
        }

        void IDisposable.Dispose()
        {
            OnUiWait(Dispose);
        }

        /// <summary>
        /// Closing the window only hides it: the add-in keeps one window and shows it again on the
        /// next PopMainGui. It is disposed on disconnect.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private void OnProfileChosen(object sender, EventArgs e)
        {
            if (_settingProfile || _profileCombo.SelectedItem == null)
                return;
            _probingAc = (string)_profileCombo.SelectedItem;
            (_owner?._probing as FakeProbing)?.OnMeasureProfileChange(_probingAc);
        }

        private void ShowProfile()
        {
            _settingProfile = true;
            _profileCombo.SelectedItem = _probingAc;
            _settingProfile = false;
        }

        /// <summary>
        /// Runs a control update on the window's thread: at once when called there or before the
        /// window exists, else posted without waiting.
        /// </summary>
        private void OnUi(Action update)
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(update);
            else
                update();
        }

        /// <summary>
        /// Runs on the window's thread and waits for it; nothing once the window is disposed.
        /// </summary>
        private void OnUiWait(Action action)
        {
            if (IsDisposed)
                return;
            if (IsHandleCreated && InvokeRequired)
                Invoke(action);
            else
                action();
        }

        /// <summary>
        /// On Windows the dispatcher's loop also delivers the window's messages. Mono's dispatcher
        /// does not, so there the window's messages are handled from the dispatcher's queue every
        /// 20 ms while the window and the dispatcher exist. They are posted at the priority the
        /// host's calls use: Mono's dispatcher can lose a post made while one of another priority
        /// is taken from its queue.
        /// </summary>
        private void PumpOnMonoDispatcher()
        {
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (Type.GetType("Mono.Runtime") == null || dispatcher == null || Application.MessageLoop)
                return;
            var timer = new System.Threading.Timer(_ =>
            {
                if (!dispatcher.HasShutdownStarted)
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Application.DoEvents));
            }, null, 0, 20);
            Disposed += (s, e) => timer.Dispose();
        }

        private void AddLabel(string text, int x, int y)
        {
            Controls.Add(new Label { Text = text, Location = new Point(x, y + 3), AutoSize = true, ForeColor = Color.White });
        }

        private void AddCheckBox(CheckBox box, int x, int y, EventHandler changed)
        {
            box.Location = new Point(x, y);
            box.ForeColor = Color.White;
            box.CheckedChanged += changed;
            Controls.Add(box);
        }

        private void AddButton(string text, int x, int y, Action click)
        {
            var button = new Button { Text = text, FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
            button.SetBounds(x, y, 100, 28);
            button.Click += (s, e) => click();
            Controls.Add(button);
        }
    }
}
