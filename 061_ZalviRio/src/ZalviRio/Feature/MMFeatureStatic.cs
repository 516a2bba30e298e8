namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MMFeatureStatic.</summary>
    public class MMFeatureStatic : IMMFeatureStatic
    {
    }
}
