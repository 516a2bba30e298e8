using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>Builds the frame a frame construction defines from its axes and origin.</summary>
    public static class FrameFactory
    {
        /// <summary>
        /// The frame whose primaryComponent axis runs along primaryAxis and whose secondaryComponent
        /// axis is secondaryAxis made perpendicular to it; the third axis completes a right-handed
        /// frame. The origin point gets the coordinates desiredOriginValues in the new frame, and the
        /// frame is then turned by rotationAngles about its own axes (the origin shift is made in the
        /// turned frame when translateBeforeRotating is false). False, with a message, when the
        /// components do not name two different axes or the axes are parallel.
        /// </summary>
        public static bool MakeFrame(NVector origin, NVector desiredOriginValues, NAngleVector rotationAngles, bool translateBeforeRotating,
            NUnitVector primaryAxis, NVector.Component primaryComponent, NUnitVector secondaryAxis, NVector.Component secondaryComponent,
            out NTransform frame, out string errorMessage)
        {
            frame = null;
            errorMessage = "";
            int p = AxisIndex(primaryComponent), s = AxisIndex(secondaryComponent);
            if (p < 0 || s < 0 || p == s)
            {
                errorMessage = "The primary and secondary axes must be two different frame axes.";
                return false;
            }
            if (origin == null || primaryAxis == null || secondaryAxis == null)
            {
                errorMessage = "An axis or the origin is missing.";
                return false;
            }

            var primary = new NVector(primaryAxis).Normalize();
            var secondary = new NVector(secondaryAxis);
            secondary = secondary - primary * primary.Dot(secondary);
            if (secondary.Length() < 1e-12)
            {
                errorMessage = "The primary and secondary axes are parallel.";
                return false;
            }
            secondary.Normalize();

            // The third axis follows the cyclic order X -> Y -> Z, so the frame stays right-handed.
            int t = 3 - p - s;
            var third = (s == (p + 1) % 3) ? primary * secondary : secondary * primary;
            var axes = new NVector[3];
            axes[p] = primary;
            axes[s] = secondary;
            axes[t] = third;

            var basis = new NTransform();
            basis.SetAxes(axes[0], axes[1], axes[2]);
            basis.SetTranslation(origin);

            var rotation = new NTransform();
            rotation.SetRotation(rotationAngles ?? new NAngleVector());
            var shift = new NTransform(-(desiredOriginValues ?? new NVector()));
            frame = translateBeforeRotating ? basis * shift * rotation : basis * rotation * shift;
            return true;
        }

        private static int AxisIndex(NVector.Component c)
        {
            switch (c)
            {
                case NVector.Component.X: return 0;
                case NVector.Component.Y: return 1;
                case NVector.Component.Z: return 2;
                default: return -1;
            }
        }
    }
}
