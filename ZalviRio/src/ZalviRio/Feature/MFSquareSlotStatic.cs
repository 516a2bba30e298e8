namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFSquareSlot.</summary>
    public class MFSquareSlotStatic : IMFSquareSlotStatic
    {
    }
}
