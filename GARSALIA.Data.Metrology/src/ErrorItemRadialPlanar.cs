/*
 * Error item that splits its deviation into planar and radial parts and can combine them into one
 * magnitude.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class ErrorItemRadialPlanar : ErrorItem
    {
        public double Planar;
        public double Radial;

        public double GetRadialPlanarMag()
        {
            // The third component is zero, so the length depends only on the planar and radial
            // parts.
            NVector vec = new NVector(Planar, Radial, 0);

            return vec.Length();
        }

        public override string ToString()
        {
            return string.Format("{0}, Planar: {1}, Radial: {2}", base.ToString(), Planar, Radial);
        }
    }
}
