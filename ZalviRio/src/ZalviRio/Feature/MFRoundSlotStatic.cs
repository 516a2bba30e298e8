namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFRoundSlot.</summary>
    public class MFRoundSlotStatic : IMFRoundSlotStatic
    {
    }
}
