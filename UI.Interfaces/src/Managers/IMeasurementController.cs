using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;

using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// An interface that describes instrument metrology in the context of the UI.
    /// </summary>
    public interface IMeasurementController : IMeasurementManager, GARSALIA.Backplane.IMeasurementPlacement, System.IDisposable
    {               
        /// <summary>
        /// Gets a function that can be called in metrology sequence to determine a new
        /// point location.
        /// </summary>
        ProjectionPlaneProbeAction PlaneProbeAction { get; }
        
        /// <summary>
        /// Gets the plane to use for computing the projection location of a new sample
        /// relative to an arbitrary plane.
        /// </summary>
        PlaneToy PlaneForProbeAction { get; }

        /// <summary>
        /// Gets the current measurement target.
        /// </summary>
        IMeasurementTarget MeasurementTarget { get; }

        /// <summary>
        /// Gets or sets a value indicating if the new measurement target will be
        /// invoked automatically if the current one is filled.
        /// </summary>
        bool AutoFeatureJumpEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the user may type in a new name for
        /// the next measured point.
        /// </summary>
        bool NextPointNameControlIsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the feature to which new touched points are to be contributing.
        /// </summary>
        object LastStickyThing { get; set; }

        /// <summary>
        /// Gets a bound string value indicating the number of samples taken for the current 
        /// target over X, where X is an integer number indicating total number in the current
        /// measurement set.
        /// </summary>
        string XofNCount { get; }

        /// <summary>
        /// Command executed by delete action on most recent single point acquired.
        /// </summary>
        IAsyncCommand DeleteLastMeasurement { get; }

        /// <summary>
        /// Gets or sets the name of the next measured target before a point is taken.
        /// </summary>
        string NextMeasurementName { get; set; }
      
        /// <summary>
        /// Gets the name String that should display next to a measurement target measuring
        /// button or any menu about the name of the next measurement target (if any).
        /// </summary>
        ITextValue NextMeasurementNameDisplay { get; }

        /// <summary>
        /// Gets an object that implements <c>IMeasurementTargetViewModel</c>.
        /// </summary>
        IMeasurementTargetViewModel MeasurementTargetViewModel { get; }
        
        /// <summary>
        /// Gets a list of non-primes that can be swtiched out for each measurement primitive.
        /// </summary>
        List<SwappableBehavior> ChangeableFeatureTypes { get; }

        /// <summary>
        /// Gets an indicator if the current measurement feature can take a
        /// new behavior.
        /// </summary>
        bool CanChangeFeatureType { get; }

        /// <summary>
        /// A command that can be invoked to change the feature type.
        /// </summary>
        ICommand SetFeatureType { get; }

        /// <summary>
        /// Gets a string equal to the total number of points taken from a ScanBuffer.
        /// </summary>
        string ScanBufferPointCount { get; }

        /// <summary>
        /// Gets or sets the automatic measurement feature.
        /// </summary>
        bool AutoMeasurementTargetEnabled { get; set; }

        /// <summary>
        /// Gets  a `stored set of measurement Toys.
        /// </summary>
        DropOutStack<Toy> MeasurementHistory { get; }

        /// <summary>
        /// Enable/Disable the use of offsets from the tools.
        /// </summary>
        /// <param name="planarOffset">Planar offset from associated tool/probe.</param>
        /// <param name="radialOffset">Radial offset from associated tool/probe.</param>
        void OnOffsetsChanged(double planarOffset, double radialOffset);

        /// <summary>
        /// Enable/disable penetration, based on amount of points fullfilled in target.
        /// </summary>
        /// <param name="tgt">Target to consider for inuse state.</param>
        void OnMeasurementLimitChanged(IMeasurementTarget tgt);
 
        /// <summary>
        /// Attempt to change targets.
        /// </summary>
        /// <param name="newTarget">The target to move up to.</param>
        void SetMeasurementTarget(IMeasurementTarget newTarget);

        /// <summary>
        /// Starts preparations for measurement operations inside a worker thread
        /// </summary>
        Task OnProbeUpdate();

        /// <summary>
        /// Remove LastSinglePointMeasured from target History.
        /// </summary>
        void OnDeleteLastRequestedByInstrument();

        /// <summary>
        /// Enable/Disable the proximity feature as relevant to the probing plane.
        /// </summary>
        void UpdateProjectionPlaneProximityCapability();

        /// <summary>
        /// Update child features due to backing change in parent container.
        /// </summary>
        /// <param name="parentToys">The parent of the child content that changed.</param>
        void OnContainerContentsChanged(List<Toy> parentToys);

        /// <summary>
        /// Updates when a scan buffer publish a new point count.
        /// </summary>
        void OnScanBufferPointCountChanged();

        /// <summary>
        /// Updates the UI if the MeasurementTarget has to change.
        /// </summary>
        void UpdateUIForMeasurementTargetChange();

        /// <summary>
        /// Updates the UI if a point is taken.
        /// </summary>
        void UpdateUIForPointCountChange();

        /// <summary>
        /// Updates the UI if a measurement is rejected.
        /// </summary>
        void UpdateUIForRejectedMeasurements();

        /// <summary>
        /// Creates child copy of caller parameters.
        /// </summary>
        /// <param name="newInst"></param>
        /// <returns>A child copy of the caller.</returns>
        IMeasurementController GetCopyForInstrument(IInstrumentToyViewModel newInst);

        /// <summary>
        /// Receives notification that the instrument was disconnected.
        /// </summary>
        void OnInstrumentDisconnected();
    }
}
