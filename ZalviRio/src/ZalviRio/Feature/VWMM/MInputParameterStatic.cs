namespace ZalviRio.Feature.VWMM
{
    using global::System;
    
    /// <summary>Class MInputParameter.</summary>
    public partial class MInputParameterStatic : IMInputParameterStatic
    {
    }
}
