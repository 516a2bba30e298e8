namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFCone.</summary>
    public class MFConeStatic : IMFConeStatic
    {
    }
}
