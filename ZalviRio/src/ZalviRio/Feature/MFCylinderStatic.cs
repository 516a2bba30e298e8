namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFCylinder.</summary>
    public class MFCylinderStatic : IMFCylinderStatic
    {
    }
}
