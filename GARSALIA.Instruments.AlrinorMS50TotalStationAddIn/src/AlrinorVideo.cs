using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GeoComClient.GeoComTypes;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    /// <summary>
    /// Window showing the total station's overview camera: on load the instrument starts its remote video and a
    /// 64-bit VLC player renders the stream into the window; closing stops both.
    /// </summary>
    internal class AlrinorVideo : Form
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorVideo");
        private readonly Panel _videoPanel = new Panel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.Black };
        private AlrinorMS50TotalStationAddIn _owner;
        private Process _player;

        public AlrinorVideo()
        {
            Text = "Alrinor Camera Video";
            ClientSize = new System.Drawing.Size(640, 480);
            Controls.Add(_videoPanel);
            Load += (s, e) => StartVideo();
            FormClosed += (s, e) => StopVideo();
        }

        public void SetOwner(AlrinorMS50TotalStationAddIn owner)
        {
            _owner = owner;
        }

        /// <summary>Path of the 64-bit VLC player, or null when none is installed.</summary>
        private static string FindVlc()
        {
            var candidates = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "VideoLAN", "VLC", "vlc.exe") }
                : Array.ConvertAll((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator), d => Path.Combine(d, "vlc"));
            return Array.Find(candidates, File.Exists);
        }

        /// <summary>
        /// True when a 64-bit VLC player is installed; is64Bit tells whether the process itself runs 64-bit (null when
        /// no player was found).
        /// </summary>
        public static bool IsVLCInstalled(out bool? is64Bit)
        {
            is64Bit = null;
            if (FindVlc() == null)
                return false;
            is64Bit = Environment.Is64BitProcess;
            return Environment.Is64BitOperatingSystem;
        }

        private void StartVideo()
        {
            string ip = null;
            if (_owner == null || !_owner.Device.GetTcpAddress(out ip) || !_owner.Device.StartVideo(CAM_ID_TYPE.CAM_ID_OVC))
            {
                logger.Debug("AlrinorVideo: the instrument did not start its remote video");
                return;
            }
            var vlc = FindVlc();
            if (vlc == null)
                return;
            var drawable = Environment.OSVersion.Platform == PlatformID.Win32NT ? "--drawable-hwnd=" : "--drawable-xid=";
            try
            {
                _player = Process.Start(new ProcessStartInfo(vlc, "--no-video-title-show " + drawable + _videoPanel.Handle.ToInt64() + " rtsp://" + ip + "/")
                {
                    UseShellExecute = false
                });
            }
            catch (Exception ex)
            {
                logger.Debug("AlrinorVideo: VLC did not start", ex);
            }
        }

        private void StopVideo()
        {
            try
            {
                if (_player != null && !_player.HasExited)
                    _player.Kill();
            }
            catch (Exception ex)
            {
                logger.Debug("AlrinorVideo: stopping VLC", ex);
            }
            _player = null;
            _owner?.Device.StopVideo();
        }
    }
}
