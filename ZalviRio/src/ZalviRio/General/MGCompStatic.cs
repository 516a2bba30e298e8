namespace ZalviRio.General
{
    using global::System;
    
    /// <summary>Class MGComp.</summary>
    public class MGCompStatic : IMGCompStatic
    {
    }
}
