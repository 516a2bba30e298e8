/*
 * Shows a smoothed frames-per-second readout as overlay text in an "FPSMeter" subsegment of the
 * provider's model. Enabling the meter creates the segment, a stretched camera spanning -1 to 1,
 * and right-aligned text. Disabling it or calling Clear deletes them. AddFPSSample keeps samples
 * from the last 3 seconds, at most 30 of them, and averages them. It blends that average into the
 * shown value with 0.8/0.2 exponential smoothing. The text is rewritten only when the rounded
 * value changes. Enabling, clearing and sampling share one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class FPSMeter
    {
        HOOPSGraphicsProvider _graphicsProvider = null;
        HPS.SegmentKey _segKey = null;
        HPS.TextKey _textKey = null;
        bool _enabled = false;
        /// <summary>
        /// This is the shown, rounded FPS and also the old value in the smoothing step. It starts
        /// at 0, so the readout climbs over several samples instead of jumping.
        /// </summary>
        uint _graphicsValue = 0;

        const int _minNumSamples = 1;
        const int _maxNumSamples = 30;
        const double _maxSampleAgeSecs = 3.0;
        /// <summary>
        /// Samples above 200 are dropped before they are stored, so spikes never reach the average.
        /// </summary>
        const double _maxSampleValue = 200.0;
        const double _smoothingWeightOldValue = 0.8;
        const double _smoothingWeightNewValue = 0.2;

        /// <summary>
        /// This lock guards _segKey, _textKey and _samples against being built or deleted while a
        /// sample is being handled.
        /// </summary>
        object _enableDisableLock = new object();
        List<Sample> _samples = new List<Sample>();
        
        //============================================================================================
        public FPSMeter(HOOPSGraphicsProvider graphicsProvider)
        {
            _graphicsProvider = graphicsProvider;
        }

        //============================================================================================
        public void Clear()
        {
            lock (_enableDisableLock)
            {
                // DeleteSafe skips a null or already-deleted key before Dispose releases the
                // wrapper. Both keys are then nulled so that enabling rebuilds them.
                _segKey.DeleteSafe();
                _segKey?.Dispose();
                _segKey = null;
                _textKey = null;
            }
        }

        //============================================================================================
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                lock (_enableDisableLock)
                {
                    _enabled = value;
                    UpdateForEnabledState();
                }
            }
        }

        //============================================================================================
        private void UpdateForEnabledState()
        {
            if (_enabled)
            {
                if (_segKey == null)
                {
                    _segKey = _graphicsProvider.ModelKey.Subsegment("FPSMeter");
                    _segKey.GetDrawingAttributeControl().SetOverlay(HPS.Drawing.Overlay.Default);
                    // With a Stretched projection and a 2×2 field centred on the origin, the
                    // segment's coordinates run from -1 to 1 across the window whatever its aspect
                    // ratio.
                    _segKey.GetCameraControl().
                        SetProjection(HPS.Camera.Projection.Stretched).
                        SetPosition(new HPS.Point(0,0,1.0f)).
                        SetTarget(new HPS.Point(0, 0, 0)).
                        SetUpVector(new HPS.Vector(0, 1, 0)).
                        SetField(2, 2);
                }
                if (_textKey == null)
                {
                    // Text placed at x = 1 with CenterRight alignment sits against the window's
                    // right edge, halfway up. The text size is fixed in pixels.
                    _textKey = _segKey.InsertText(new HPS.Point(1.0f, 0, 0), "-- FPS");
                    _textKey.SetSize(12, HPS.Text.SizeUnits.Pixels);
                    _textKey.SetAlignment(HPS.Text.Alignment.CenterRight, HPS.Text.ReferenceFrame.PathAligned);
                    // The colour follows the provider's EdgeColor. UpdateForColorTheme reapplies
                    // it when the theme changes.
                    _textKey.SetColor(_graphicsProvider.EdgeColor.GetHPSColorRGBA());
                }
            }
            else
            {
                _segKey.DeleteSafe();
                _segKey?.Dispose();
                _segKey = null;
                _textKey = null;
            }
        }

        //============================================================================================
        public void UpdateForColorTheme()
        {
            if (_textKey == null) return;
            _textKey.SetColor(_graphicsProvider.EdgeColor.GetHPSColorRGBA());
        }

        //============================================================================================
        private void UpdateText()
        {
            if (_textKey == null) return;
            string newText = $"{_graphicsValue} FPS";

            string textToDisplay;
            _textKey.ShowText(out textToDisplay);
            // The current text is compared first so that HPS is not asked to change text that is
            // already shown.
            if (newText == textToDisplay) return;

            _textKey.SetText(newText);
        }

        //============================================================================================
        private bool GetValueFromSampleSet(out double val)
        {
            val = 0;
            var curTime = DateTime.Now;
            while (_samples.Any())
            {
                var firstSample = _samples[0];
                // Samples are appended with DateTime.Now, so they are in time order. Removing from
                // the front drops the oldest until the first one is at most 3 s old.
                if (curTime.Subtract(firstSample.SampleTime).TotalSeconds <= _maxSampleAgeSecs) break;
                _samples.RemoveAt(0);
            }
            if (_samples.Count() < _minNumSamples) return false;

            while (_samples.Count() > _maxNumSamples) _samples.RemoveAt(0);

            // get average from remaining
            double accum = 0;
            foreach (var s in _samples) accum += s.Value;
            // This is a plain mean of the remaining samples. Weighting happens later, in
            // AddFPSSample.
            var avg = accum / _samples.Count();

            val = avg;
            return true;
        }

        //============================================================================================
        public void AddFPSSample(double fpsSampleValue)
        {
            lock (_enableDisableLock)
            {
                if (!Enabled) return;
                if (fpsSampleValue > _maxSampleValue) return;
                _samples.Add(new Sample { Value = fpsSampleValue, SampleTime = DateTime.Now });

                double avg;
                if (!GetValueFromSampleSet(out avg)) return;

                var oldGraphicsValue = _graphicsValue;
                // Example with a steady average of 60: the value goes 0 to 12, then to 22 (0.8 ×
                // 12 + 12 = 21.6), then to 30, and keeps approaching 60.
                _graphicsValue = (uint)Math.Round((_smoothingWeightOldValue * oldGraphicsValue) + (_smoothingWeightNewValue * avg));
                // The value is already rounded, so small changes in the average often leave the
                // text untouched.
                if (_graphicsValue == oldGraphicsValue) return;

                UpdateText();
            }
        }

        //============================================================================================
        private struct Sample
        {
            public double Value { get; set; } // FPS
            public DateTime SampleTime { get; set; } 
        }
    }
}
