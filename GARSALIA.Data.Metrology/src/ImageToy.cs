/*
 * Metrology building toy that holds a System.Drawing image and reports the localized image string
 * as its descriptive name.
 */
using System;
using System.Drawing;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ImageToy:MetrologyBuildingToy
    {
        public System.Drawing.Image TheImage { get; set; }
        public override string DescriptiveName => Strings.Image;
    }
}
