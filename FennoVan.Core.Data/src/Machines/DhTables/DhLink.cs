using System;
using FennoVan.Core.Data.Modelling.Joints;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Machines.DhTables
{
    /// <summary>
    ///     This class holds the distances for one joint.
    /// </summary>
    [Serializable]
    public class DhLink
    {
        /// <summary>
        ///     Sets the DH parameter of this link.
        /// </summary>
        /// <param name="a">Danvit-Hartenberg value "a".</param>
        /// <param name="alpha">Danvit-Hartenberg value "alpha".</param>
        /// <param name="d">Danvit-Hartenberg value "d".</param>
        /// <param name="theta">Danvit-Hartenberg value "theta".</param>
        public void SetValues(double a, double alpha, double d, double theta)
        {
            // The values are stored exactly as given, with no conversion or range check. Limits,
            // velocity and the remaining properties are left unchanged.
            A = a;
            Alpha = alpha;
            D = d;
            Theta = theta;
        }

        /// <summary>
        ///     Sets the DH parameters of this link by setting the given transformation.
        /// </summary>
        /// <param name="transform">The transformation to set the DH parameters of this link to.</param>
        public void SetTransform(Transform transform)
        {
            // The link is changed only when TryGetDhModified succeeds. If the transform cannot be
            // expressed as DH values, A, Alpha, D and Theta keep their previous values and the
            // caller is not told.
            if (transform.TryGetDhModified(out double a, out double d, out double alpha, out double theta))
            {
                A = a;
                Alpha = alpha;
                D = d;
                Theta = theta;
            }
        }

        /// <summary>
        ///     The Danvit-Hartenberg value "A".
        /// </summary>
        public double A { get; set; }

        /// <summary>
        ///     The Danvit-Hartenberg value "Alpha".
        /// </summary>
        public double Alpha { get; set; }

        /// <summary>
        ///     The Danvit-Hartenberg value "D".
        /// </summary>
        public double D { get; set; }

        /// <summary>
        ///     The Danvit-Hartenberg value "Theta".
        /// </summary>
        public double Theta { get; set; }

        /// <summary>
        ///     The minimum position of this link.
        /// </summary>
        public double MinLimit { get; set; }

        /// <summary>
        ///     The maximal position of this link.
        /// </summary>
        public double MaxLimit { get; set; }

        /// <summary>
        ///     The maximal velocity of this link.
        /// </summary>
        public double MaxVelocity { get; set; }

        /// <summary>
        ///     The maximal acceleration of this link.
        /// </summary>
        public double MaxAcceleration { get; set; }

        /// <summary>
        ///     The maximal deceleration of this link.
        ///     Kuka, ABB, IRB, Scara robots have deceleration
        ///     Fanuc has no deceleration
        /// </summary>
        public double MaxDeceleration { get; set; }

        /// <summary>
        ///     Defines if this link is external to the root machine or not.
        /// </summary>
        public bool IsExternal { get; set; }

        /// <summary>
        ///     Defines if this link is the root or not.
        /// </summary>
        public bool IsRoot { get; set; }

        /// <summary>
        /// Axis, motion type and graphics are not touched by SetValues or SetTransform; callers set
        /// them separately.
        /// </summary>
        public Axis Axis { get; set; }

        public JointMotionType JointMotionType { get; set; }

        public VisualItem Graphics { get; set; }

        /// <summary>
        /// GraphicsId is stored next to Graphics, and nothing here keeps the two consistent.
        /// </summary>
        public BfKey GraphicsId { get; set; }        
    }
}
