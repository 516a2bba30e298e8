using System;
using System.Globalization;
using System.Windows.Forms;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    /// <summary>
    /// Window showing the instrument's motion relative to a reference direction: the horizontal and vertical angles
    /// are read twice a second and shown as differences to the angles taken when the window opened or when
    /// "Set Reference" is pressed.
    /// </summary>
    internal class RotationForm : Form
    {
        private readonly Label _hz = new Label { AutoSize = true, Top = 12, Left = 12 };
        private readonly Label _v = new Label { AutoSize = true, Top = 40, Left = 12 };
        private readonly Button _reset = new Button { Text = "Set Reference", Top = 72, Left = 12, Width = 120 };
        private readonly Timer _timer = new Timer { Interval = 500 };
        private AlrinorMS50TotalStationAddIn _owner;
        private double? _refHz, _refV;

        public RotationForm()
        {
            Text = "Relative Motion";
            ClientSize = new System.Drawing.Size(260, 110);
            Controls.AddRange(new Control[] { _hz, _v, _reset });
            _reset.Click += (s, e) => _refHz = _refV = null;
            _timer.Tick += (s, e) => Refresh(ReadAngles());
            Load += (s, e) => { Refresh(ReadAngles()); _timer.Start(); };
            FormClosed += (s, e) => _timer.Stop();
        }

        public void SetOwner(AlrinorMS50TotalStationAddIn owner)
        {
            _owner = owner;
        }

        private double[] ReadAngles()
        {
            if (_owner == null || !_owner.Device.GetValues(true))
                return null;
            _owner.Device.GetCurrentValuesInDegrees(out var hz, out var v);
            return new[] { hz, v };
        }

        /// <summary>Shows the angles relative to the reference (the first reading after a reset becomes the reference).</summary>
        private void Refresh(double[] angles)
        {
            if (angles == null)
            {
                _hz.Text = _v.Text = "No reading";
                return;
            }
            if (_refHz == null)
            {
                _refHz = angles[0];
                _refV = angles[1];
            }
            _hz.Text = "dHz: " + Wrap(angles[0] - _refHz.Value).ToString("F4", CultureInfo.CurrentCulture) + " deg";
            _v.Text = "dV:  " + (angles[1] - _refV.Value).ToString("F4", CultureInfo.CurrentCulture) + " deg";
        }

        private static double Wrap(double degrees) => ((degrees + 540.0) % 360.0) - 180.0;
    }
}
