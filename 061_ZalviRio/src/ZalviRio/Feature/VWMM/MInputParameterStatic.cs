namespace ZalviRio.Feature.VWMM
{
    using global::System;
    
    /// <summary>Class MInputParameter.</summary>
    public class MInputParameterStatic : IMInputParameterStatic
    {
    }
}
