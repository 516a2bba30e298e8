namespace ZalviRio.Scanner
{
    using global::System;
    
    /// <summary>Class MGridOptions.</summary>
    public class MGridOptionsStatic : IMGridOptionsStatic
    {
    }
}
