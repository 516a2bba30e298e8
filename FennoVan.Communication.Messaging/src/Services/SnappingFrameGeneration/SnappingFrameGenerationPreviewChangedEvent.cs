/*
 * A service event describing a snapping preview through three transforms, a Show flag and a
 * SnappingMode. Each of the three constructors fills the transforms differently, and each defaults
 * the mode to Offset.
 */
using System;
using FennoVan.Communication.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

/// <summary>
///   Feature Generation preparation of snapping points
/// </summary>
namespace FennoVan.Communication.Messaging.Services.SnappingFrameGeneration
{
[System.Serializable]
public class SnappingFrameGenerationPreviewChangedEvent
    : ServiceEvent
{
    /// <summary>
    /// Only the show constructor assigns this, so events built from transforms keep the initializer
    /// value of true.
    /// </summary>
    public bool Show { get; set; } = true;

        /// <summary>
        /// Newtonsoft.Json uses this constructor, so all three transforms start as Identity until
        /// the settable properties are filled from the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SnappingFrameGenerationPreviewChangedEvent (bool show, SnappingMode mode = SnappingMode.Offset)
    {
        Show = show;
        Preview = Transform.Identity;
        this.PreviewAbsolute = Transform.Identity;
        this.PreviewOffset = Transform.Identity;
        Mode = mode;
    }

        /// <summary>
        /// Uses the given transform as both Preview and PreviewAbsolute, with an Identity offset.
        /// </summary>
        public SnappingFrameGenerationPreviewChangedEvent (Transform preview, SnappingMode mode = SnappingMode.Offset)

        {
            Preview  = preview;
            this.PreviewAbsolute = preview;
            this.PreviewOffset = Transform.Identity;
            Mode = mode;
        }


        public SnappingFrameGenerationPreviewChangedEvent(Transform preview, Transform previewOffset, Transform previewAbsolute, SnappingMode mode = SnappingMode.Offset)
        {
            Preview = preview;
            PreviewAbsolute = previewAbsolute;
            PreviewOffset = previewOffset;
            Mode = mode;
        }

        public Transform Preview { get; set; }
        public Transform PreviewOffset { get; set; }

        public Transform PreviewAbsolute { get; set; }

        public SnappingMode Mode { get; set; }
    }
}
