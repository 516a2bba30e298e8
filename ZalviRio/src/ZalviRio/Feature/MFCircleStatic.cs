namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFCircle.</summary>
    public class MFCircleStatic : IMFCircleStatic
    {
    }
}
