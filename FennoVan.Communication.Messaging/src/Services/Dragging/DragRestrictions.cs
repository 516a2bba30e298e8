using System;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    /// <summary>
    /// Bitwise enumeration of restrictions. <para>Not all combinations are valid!</para>
    /// </summary>
    [Flags]
    public enum DragRestrictions
    {
        /// <summary>
        /// No restriction.
        /// </summary>
        None = 0,

        /// <summary>
        /// Default user drag mode: restricted to XYZ translation
        /// </summary>
        Default = 1,

        /// <summary>
        /// X-axis translation
        /// </summary>
        TranslationX = 2,

        /// <summary>
        /// Y-axis translation
        /// </summary>
        TranslationY = 4,

        /// <summary>
        /// Z-axis translation
        /// </summary>
        TranslationZ = 8,

        /// <summary>
        /// X-axis rotation
        /// </summary>
        RotationX = 16,

        /// <summary>
        /// Y-axis rotation
        /// </summary>
        RotationY = 32,

        /// <summary>
        /// Z-axis rotation
        /// </summary>
        RotationZ = 64,

        /// <summary>
        /// XY translation
        /// </summary>
        TranslationXY = 6,

        /// <summary>
        /// XZ translation
        /// </summary>
        TranslationXZ = 10,

        /// <summary>
        /// YZ translation
        /// </summary>
        TranslationYZ = 12,

        /// <summary>
        /// All possible translations
        /// </summary>
        Translation = 14,

        /// <summary>
        /// All possible rotations
        /// </summary>
        Rotation = 112,

        /// <summary>
        /// No restriction
        /// </summary>
        All = 126
    }
}
