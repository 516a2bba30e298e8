/*
 * Holds text copies of a cursor element's measurements: the desired size, the computed target size
 * with its DPI, and the pixel and device-independent size of the built image. ToString joins them
 * into three lines. The values are only stored here, never computed or checked. DebugOn is kept
 * alongside but does not appear in the ToString output.
 */
using System;

namespace UI.WpfCore.Controls
{
    public class CursorScalingInformation
    {
        public bool DebugOn { get; set; }

        public string DesiredHeight { get; set; }

        public string DesiredWidth { get; set; }

        public string Dpi { get; set; }

        public string ComputedHeight { get; set; }

        public string ComputedWidth { get; set; }

        public string ImagePixelHeight { get; set; }

        public string ImagePixelWidth { get; set; }

        public string ImageIndependantHeight { get; set; }

        public string ImageIndependantWidth { get; set; }

        /// <summary>
        /// Lines are split with Environment.NewLine. Unset properties are null and join as empty
        /// text, so a missing value just leaves a gap after its label.
        /// </summary>
        public override string ToString()
        {
            return "Cursor Element - Desired Size (H/W): " + this.DesiredHeight + "/" + this.DesiredWidth + Environment.NewLine + " -- " + " Computed Target Size (H/W/Dpi):" + this.ComputedHeight + "/" + this.ComputedWidth + " (DPI - " + this.Dpi + ")" + Environment.NewLine + " -- " + "Constructed Image Size (Pixel H/W, Inp H/W):" + this.ImagePixelHeight + "/" + this.ImagePixelWidth + ", " + this.ImageIndependantHeight + "/" + this.ImageIndependantWidth;
        }
    }
}
