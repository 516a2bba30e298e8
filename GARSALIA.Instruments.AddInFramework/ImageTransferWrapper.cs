using System;
using System.Drawing;

namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// Carries an add-in's bitmap across the pipeline.
    /// </summary>
    [Serializable]
    public class ImageTransferWrapper
    {
        public ImageTransferWrapper(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; }
    }
}
