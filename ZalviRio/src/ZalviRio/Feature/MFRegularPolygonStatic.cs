namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFRegularPolygon.</summary>
    public class MFRegularPolygonStatic : IMFRegularPolygonStatic
    {
    }
}
