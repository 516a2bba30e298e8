/*
 * Carries an attach-frame preview transform with its offset and absolute forms, or only a show
 * switch; Show stays true unless the bool constructor sets it.
 */
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.AttachFrameGeneration
{
    [Serializable]
    public class AttachFrameGenerationPreviewChangedEvent : ServiceEvent
    {
        public bool Show { get; set; } = true;
        public AttachFrameGenerationPreviewChangedEvent(bool show)
        {
            Show = show;
            // Show or hide alone leaves all three transforms at identity.
            Preview = Transform.Identity;
            PreviewAbsolute = Transform.Identity;
            PreviewOffset = Transform.Identity;
        }
        public AttachFrameGenerationPreviewChangedEvent(Transform preview)
        {
            // With one transform the preview counts as absolute and the offset is identity.
            Preview = preview;
            PreviewAbsolute = preview;
            PreviewOffset = Transform.Identity;
        }

        /// <summary>
        /// Parameters come in the order preview, offset, absolute.
        /// </summary>
        public AttachFrameGenerationPreviewChangedEvent(Transform preview, Transform previewOffset, Transform previewAbsolute)
        {
            Preview = preview;
            PreviewAbsolute = previewAbsolute;
            PreviewOffset = previewOffset;
        }

        public Transform Preview { get; set; }
        public Transform PreviewOffset { get; set; }
        public Transform PreviewAbsolute { get; set; }
    }
}
