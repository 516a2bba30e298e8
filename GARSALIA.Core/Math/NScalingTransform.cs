using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// A rigid frame with a uniform scale: p' = s R p + T (the result of best fits that may
    /// scale). Composition and inverse keep the scale (see NTransform).
    /// </summary>
    [Serializable]
    public class NScalingTransform : NTransform
    {
        public NScalingTransform() { }
        public NScalingTransform(NTransform t) : base(t) { }
        public NScalingTransform(NScalingTransform t) : base(t) { }

        public new NScalingTransform MakeCopy() => new NScalingTransform(this);

        /// <summary>Sets the scale to s.</summary>
        public void InsertScale(double s)
        {
            scale = s;
        }

        /// <summary>Sets the scale to 1 and returns the scale it had.</summary>
        public double RemoveScale()
        {
            double s = scale;
            scale = 1.0;
            return s;
        }

        /// <summary>Multiplies a scale f in on the right (applied first): the scale becomes s * f.</summary>
        public void PostMultiplyScale(double f)
        {
            scale *= f;
        }

        /// <summary>The 3x3 linear block s R, row-major.</summary>
        public double[,] GetMatrix()
        {
            var m = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    m[i, j] = this[i, j];
            return m;
        }

        public static NScalingTransform operator *(NScalingTransform a, NScalingTransform b) => new NScalingTransform((NTransform)a * (NTransform)b);
        public static NScalingTransform operator *(NScalingTransform a, NTransform b) => new NScalingTransform((NTransform)a * b);
        public static NScalingTransform operator *(NTransform a, NScalingTransform b) => new NScalingTransform(a * (NTransform)b);
        public static NScalingTransform operator !(NScalingTransform t) => new NScalingTransform(t.Inverse());
    }
}
