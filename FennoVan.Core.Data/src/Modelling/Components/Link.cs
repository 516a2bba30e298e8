/*
 * A Link is one node of a model's kinematic tree: it holds its offset, its joint, and child items.
 * Flange adds a tool key.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Modelling.Components.Offsets;
using FennoVan.Core.Data.Modelling.Joints;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Modelling.Components;

[Serializable]
public class Link : PhysicalItem
{
    public List<Item> Children { get; set; } = new();
    /// <summary>
    /// Excluded from JSON, so it resets to true whenever a link is deserialized.
    /// </summary>
    [JsonIgnore] public bool IsDefaultGraphics { get; set; } = true;

    public Offset Offset { get; set; }
    public Joint Joint { get; set; }
}

[Serializable]
public class Flange : Link
{
    public BfKey Tool { get; set; }
}
