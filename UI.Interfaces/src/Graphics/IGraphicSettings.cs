using System.Collections.Generic;

using UI.Interfaces.Data;

using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Graphics;

using UI.Data.Data;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// A read/write interface specifying graphic related settings.
    /// </summary>
    public interface IGraphicSettings
    {
        /// <summary>
        /// Apply the settings of the passed settings to this instance.
        /// </summary>
        /// <param name="facade">The facade from which to restore information.</param>
        void Restore(IFacade facade);

        /// <summary>
        /// Gets or sets the visual mode of any models drawn in a <see cref="IGraphicsPaneViewModel"/>
        /// object.
        /// </summary>
        DisplayMode DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the projection mode to use when drawing objects.
        /// </summary>
        Projection ProjectionMode { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the axis is to be shown or not.
        /// </summary>
        bool ShowAxisTriad { get; set; }

        /// <summary>
        /// Get or sets a flag indicating if the owner and its children are toys relative to the WorkingFrame.
        /// </summary>
        bool RelativeToWorkingFrame { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if Eye Dome Lighting (EDL) is to be enabled.
        /// </summary>
        bool EyeDomeLightingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the FPS meter is to be shown.
        /// </summary>
        bool ShowFpsMeter { get; set; }

        /// <summary>
        /// Toggles the drawing of toy probes
        /// </summary>
        bool ShowProbes { get; set; }

        /// <summary>
        /// Toggles the automatic arrangement of the callouts
        /// </summary>
        bool AutoArrangeCallouts { get; set; }
        
        /// <summary>
        /// Toggles the showing of the callouts (done for performance boost
        /// </summary>
        bool ShowCallouts { get; set; }

        /// <summary>
        /// Toggles the drawing of the normals
        /// </summary>
        bool DrawNormals { get; set; }

        /// <summary>
        /// Toggles the drawing of the point labels
        /// </summary>
        bool DrawPointLabels { get; set; }

        /// <summary>
        /// Toggles the enabling of the orbit operator in the user controls
        /// </summary>
        bool EnableOrbitOperator { get; set; }

        /// <summary>
        /// Gets or sets the CameraState to adhere to when drawing objects.
        /// </summary>
        CameraState CameraState { get; set; }

        /// <summary>
        /// Gets a threadsafe set of toys that are currently requesting a color bar to be drawn.
        /// </summary>
        GarsaliaThreadSafeHashSet<Toy> VisibleColorbarProviders { get; }

        /// <summary>
        /// Gets a read only dictionary of the toys that provide ToyColor, and their RenderMode
        /// </summary>
        IDictionary<IRegionalValues, ColorizationMode> ToyColorizationSettings { get; }

        /// <summary>
        /// Returns the colorization mode for the given ToyColor providing Toy
        /// </summary>
        /// <param name="colorizableToy"></param>
        /// <returns></returns>
        ColorizationMode CurrentColorizationMode(IRegionalValues colorizableToy);

        /// <summary>
        /// Passthrough method to filter based on the toy's supported color modes
        /// </summary>
        /// <param name="colorableToy"></param>
        /// <param name="mode"></param>
        void SetColorizationMode(IRegionalValues colorableToy, ColorizationMode mode);

        /// <summary>
        /// Legacy saved camera views.
        /// </summary>
        List<ISavedCameraView> LegacyCameraViews_ObsoleteDoNotUse { get; }
    }
}
