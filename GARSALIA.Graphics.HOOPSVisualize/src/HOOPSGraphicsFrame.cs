/*
 * Draws a coordinate frame as a set of child graphics entities, in one of two forms chosen by
 * Active. When Active is set, the frame is three tapered poly-cylinders in red, green and blue
 * plus a sphere at the origin; otherwise it is three shaft lines in DisplayColor, each with a
 * short tip line in red, green or blue. InnerUpdate first removes the children of the form not in
 * use, then creates any missing children of the current form. It then places them from this set's
 * Frame and Size, and calls base.InnerUpdate last. Each child is kept both in _entities and in the
 * provider's LiveSets, which maps it to this frame.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.Collections.Generic;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics frame entity
    /// </summary>
    internal class HOOPSGraphicsFrame : HOOPSGraphicsSet, IGraphicsFrame
    {
        /// <summary>
        /// Whether to display this frame object as an active frame
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Size of this frame graphics object
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// Children for the Active form. InnerUpdate removes and nulls them whenever Active is
        /// false.
        /// </summary>
        public HOOPSGraphicsPolyCylinder _xAxisActive;
        public HOOPSGraphicsPolyCylinder _yAxisActive;
        public HOOPSGraphicsPolyCylinder _zAxisActive;
        public HOOPSGraphicsSphere _origin;

        /// <summary>
        /// Children for the inactive form: each axis has a shaft line and a coloured tip line that
        /// starts where the shaft ends.
        /// </summary>
        public HOOPSGraphicsLine _xAxis;
        public HOOPSGraphicsLine _xAxisTip;

        public HOOPSGraphicsLine _yAxis;
        public HOOPSGraphicsLine _yAxisTip;

        public HOOPSGraphicsLine _zAxis;
        public HOOPSGraphicsLine _zAxisTip;

        public HOOPSGraphicsFrame(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            // With the default Size of 1, inactive shafts are 0.8 long and tips 0.2 long, and
            // active arrows end at 1.
            Size = 1;
        }

        /// <summary>
        /// The child's scene geometry is removed before it is dropped from the set's list and from
        /// the provider's LiveSets map.
        /// </summary>
        private void RemoveEntity(HOOPSGraphicsEntity entity)
        {
            entity.InnerRemove(true);
            _entities.Remove(entity);
            _graphicsProvider.LiveSets.Remove(entity);
        }

        /// <summary>
        /// Takes the field by ref so the caller's field is nulled. A null axis does nothing, so
        /// removing the same axis twice is a no-op.
        /// </summary>
        private void RemoveAxis(ref HOOPSGraphicsPolyCylinder axis)
        {
            if (axis != null)
            {
                RemoveEntity(axis);
                axis = null;
            }
        }

        private void RemoveAxis(ref HOOPSGraphicsLine axis)
        {
            if (axis != null)
            {
                RemoveEntity(axis);
                axis = null;
            }
        }

        /// <summary>
        /// LiveSets is assigned through the indexer, so an entity already in the map is re-pointed
        /// at this frame rather than added twice.
        /// </summary>
        private void AddEntity(HOOPSGraphicsEntity entity)
        {
            _entities.Add(entity);
            _graphicsProvider.LiveSets[entity] = this;
        }

        /// <summary>
        /// Creates a child only when the field is null, so every update after the first reuses the
        /// same child.
        /// </summary>
        private void AddAxis(ref HOOPSGraphicsPolyCylinder axis)
        {
            if (axis == null)
            {
                axis = new HOOPSGraphicsPolyCylinder(_graphicsProvider);
                AddEntity(axis);
            }
        }

        private void AddAxis(ref HOOPSGraphicsLine axis)
        {
            if (axis == null)
            {
                axis = new HOOPSGraphicsLine(_graphicsProvider);
                AddEntity(axis);
            }
        }

        /// <summary>
        /// Builds an arrow along local z and places it at this frame's origin with its z along
        /// axisDir. For Size 1 the profile is: radius 0.035 from z=0 to z=0.85, a step out to
        /// radius 0.06 at z=0.85, then a cone to radius 0 at z=1.
        /// </summary>
        private void UpdateActiveAxis(HOOPSGraphicsPolyCylinder axis, NUnitVector axisDir, System.Drawing.Color color)
        {
            axis.Frame.SetOriginAndZAxis(Frame.GetTranslation(), axisDir);
            axis.DisplayColor = color;

            // Both lists are cleared because this runs on every update; without it the points and
            // radii would pile up.
            axis.Points.Clear();
            axis.Radii.Clear();

            var pt0 = new NVector(0, 0, 0);
            var pt2 = new NVector(0, 0, 1);

            var outer = Size * 0.035;
            var inner = Size * 0.06;

            axis.Points.Add(pt0);
            axis.Radii.Add(outer);

            // pt2 is the unit z vector here, so after scaling it is (0,0,0.85·Size); for Size 2,
            // pt1 = (0,0,1.7).
            pt2.Normalize();
            pt2.Scale(Size * 0.85);
            var pt1 = pt0 + pt2;

            axis.Points.Add(pt1);
            axis.Radii.Add(outer);

            axis.Points.Add(pt1);
            axis.Radii.Add(inner);

            // Normalizing pt2 again brings it back to unit length, so the final point sits at the
            // full Size.
            pt2.Normalize();
            pt2.Scale(Size);
            pt1 = pt0 + pt2;

            axis.Points.Add(pt1);
            axis.Radii.Add(0.0);
        }

        internal override void InnerUpdate()
        {
            // The inactive children are torn down before the active ones are added, so only one
            // form is ever in the set.
            if (Active)
            {
                RemoveAxis(ref _xAxis);
                RemoveAxis(ref _yAxis);
                RemoveAxis(ref _zAxis);

                RemoveAxis(ref _xAxisTip);
                RemoveAxis(ref _yAxisTip);
                RemoveAxis(ref _zAxisTip);

                AddAxis(ref _xAxisActive);
                AddAxis(ref _yAxisActive);
                AddAxis(ref _zAxisActive);

                if (_origin == null)
                {
                    _origin = new HOOPSGraphicsSphere(_graphicsProvider);
                    AddEntity(_origin);
                }

                UpdateActiveAxis(_xAxisActive, Frame.GetXAxis(), System.Drawing.Color.Red);
                UpdateActiveAxis(_yAxisActive, Frame.GetYAxis(), System.Drawing.Color.Green);
                UpdateActiveAxis(_zAxisActive, Frame.GetZAxis(), System.Drawing.Color.Blue);

                // The sphere takes DisplayColor rather than a per-axis colour; its radius of
                // 0.05·Size sits between the shaft radius (0.035) and the cone base (0.06).
                _origin.Frame.SetOriginAndZAxis(Frame.GetTranslation(), Frame.GetXAxis());
                _origin.DisplayColor = DisplayColor;
                _origin.Radius = Size * 0.05;
            }
            else
            {
                // The origin sphere has no ref overload, so it is removed and nulled here
                // directly.
                RemoveAxis(ref _xAxisActive);
                RemoveAxis(ref _yAxisActive);
                RemoveAxis(ref _zAxisActive);
                if (_origin != null)
                {
                    RemoveEntity(_origin);
                    _origin = null;
                }

                AddAxis(ref _xAxis);
                AddAxis(ref _yAxis);
                AddAxis(ref _zAxis);

                AddAxis(ref _xAxisTip);
                AddAxis(ref _yAxisTip);
                AddAxis(ref _zAxisTip);

                // The shaft and tip lengths add up to Size, so each inactive axis spans the same
                // length as an active arrow.
                double axisLength = Size * 0.8;
                double tipLength = Size * 0.2;

                _xAxis.Frame.SetOriginAndZAxis(Frame.GetTranslation(), Frame.GetXAxis());
                // Shafts use the frame's DisplayColor; only the tips carry the fixed red, green
                // and blue axis colours.
                _xAxis.DisplayColor = DisplayColor;
                _xAxis.Length = axisLength;

                _yAxis.Frame.SetOriginAndZAxis(Frame.GetTranslation(), Frame.GetYAxis());
                _yAxis.DisplayColor = DisplayColor;
                _yAxis.Length = axisLength;

                _zAxis.Frame.SetOriginAndZAxis(Frame.GetTranslation(), Frame.GetZAxis());
                _zAxis.DisplayColor = DisplayColor;
                _zAxis.Length = axisLength;

                // Each tip starts at the frame origin plus the axis direction times axisLength.
                // For origin (1,0,0), a unit x axis and Size 1, the x tip starts at (1.8,0,0).
                var xOffset = new NVector(Frame.GetXAxis());
                xOffset.Scale(axisLength);

                _xAxisTip.Frame.SetOriginAndZAxis(Frame.GetTranslation() + xOffset, Frame.GetXAxis());
                _xAxisTip.DisplayColor = System.Drawing.Color.Red;
                _xAxisTip.Length = tipLength;

                var yOffset = new NVector(Frame.GetYAxis());
                yOffset.Scale(axisLength);

                _yAxisTip.Frame.SetOriginAndZAxis(Frame.GetTranslation() + yOffset, Frame.GetYAxis());
                _yAxisTip.DisplayColor = System.Drawing.Color.Green;
                _yAxisTip.Length = tipLength;

                var zOffset = new NVector(Frame.GetZAxis());
                zOffset.Scale(axisLength);

                _zAxisTip.Frame.SetOriginAndZAxis(Frame.GetTranslation() + zOffset, Frame.GetZAxis());
                _zAxisTip.DisplayColor = System.Drawing.Color.Blue;
                _zAxisTip.Length = tipLength;
            }

            // Runs after the child list has been brought to the current form.
            base.InnerUpdate();
        }
    }
}
