/*
 * Pairs one geometry object with the feature IDs tied to it; a new instance starts with an empty
 * list and null geometry.
 */
using System.Collections.Generic;

class ExtractedGeom
{
    public List<string> FeatureIDs;
    public GARSALIA.Geometry.GeometryBase Geom;

    public ExtractedGeom()
    {
        FeatureIDs = new List<string>();
        Geom = null;
    }
}
