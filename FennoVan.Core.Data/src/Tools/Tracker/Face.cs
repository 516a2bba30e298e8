/*
 * A Face is a visual item for one tool face. It carries an index, editing and dirty flags, one
 * reflector and a list of LEDs.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Primitives;

namespace FennoVan.Core.Data.Tools.Tracker;

[Serializable]
public class Face : VisualItem
{
    public bool IsEditable { get; set; }
    public int FaceIndex { get; set; }
    public bool IsDirty { get; set; }

    public FaceReflector Reflector { get; set; }
    /// <summary>
    /// Starts empty, so callers can add LEDs without a null check.
    /// </summary>
    public List<FaceReflector> Leds { get; set; } = new();
}
