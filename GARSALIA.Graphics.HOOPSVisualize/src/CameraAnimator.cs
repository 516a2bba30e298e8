/*
 * Animates the camera from one stored state to another on a graphics timer that ticks every 45 ms.
 * Each tick adds the elapsed time to a running clock and looks that time up on the shape curve,
 * which is read as piecewise linear. It uses the result to blend the start and end camera states,
 * then sends the blended state to the provider's container. Start resets the clock. Once the clock
 * reaches the transition time, the timer stops and the last shape value is applied. Start, Stop
 * and OnTimer all return at once while the provider is inactive.
 */
namespace GARSALIA.Graphics.HOOPSVisualize
{
    //============================================================================================
    class CameraAnimator : GraphicsTimerBase
    {
        const int _animationIntervalMS = 45;
        CameraState _from = null;
        CameraState _to = null;
        double _transitionTimeSecs = 0;
        double[] _animationShape;

        bool _active = false;
        double _timeFromStartSecs = 0;
        
        //============================================================================================
        public CameraAnimator(HOOPSGraphicsProvider graphicsProvider,
            CameraState from, 
            CameraState to, 
            double transitionTimeSecs,
            double[] animationShape)
            : base(graphicsProvider, _animationIntervalMS)
        {
            _from = from;
            _to = to;
            _transitionTimeSecs = transitionTimeSecs;
            // The shape values are read as samples at equal time steps, with the first at time
            // zero and the last at the transition time, so their spacing sets the easing.
            _animationShape = animationShape;
        }

        //============================================================================================
        public override void Start()
        {
            if (!_graphicsProvider.Active) return;
            _active = true;
            // Resetting the clock here lets the same animator be restarted from the beginning.
            _timeFromStartSecs = 0;
            base.Start();
        }

        //============================================================================================
        public override void Stop()
        {
            if (!_graphicsProvider.Active) return;
            _active = false;
            base.Stop();
        }

        //============================================================================================
        public override void OnTimer(double elapsedTimeMS)
        {
            if (!_graphicsProvider.Active) return;
            if (!_active) return;
            _timeFromStartSecs += elapsedTimeMS / 1000.0;

            double animParam = 0;
            // Snapping to the last shape value at or past the end makes the final camera state
            // exact, however the tick times fall, and Stop keeps later ticks from doing anything.
            if (_timeFromStartSecs >= _transitionTimeSecs)
            {
                Stop();
                animParam = _animationShape[_animationShape.Length - 1];
            }
            else
            {
                // given our time point, and what our animation shape looks like, figure out the parameter to attain it
                double tSpan = _transitionTimeSecs / (_animationShape.Length - 1);
                // Example: a transition of 1.0 s with 5 shape values gives tSpan = 0.25 s. At 0.6
                // s, dIndex is 2.4, so the code blends shape[2] and shape[3] with factor 0.4. This
                // branch only runs while time < transition, so dIndex stays below Length - 1.
                double dIndex = _timeFromStartSecs / tSpan;
                int lowIndex = (int)dIndex;
                int highIndex = lowIndex + 1;
                double interpolationFactor = dIndex - lowIndex;
                animParam = GARSALIA.Core.MathUtils.LERP(_animationShape[lowIndex], _animationShape[highIndex], interpolationFactor);
            }

            var newState = CameraState.LERP(_from, _to, animParam);

            _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(newState, 0, null, false, true);
        }
    }
}
