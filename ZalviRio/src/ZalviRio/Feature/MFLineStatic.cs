namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFLine.</summary>
    public class MFLineStatic : IMFLineStatic
    {
    }
}
