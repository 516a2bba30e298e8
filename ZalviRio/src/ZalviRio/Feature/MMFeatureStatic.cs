namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MMFeatureStatic.</summary>
    public partial class MMFeatureStatic : IMMFeatureStatic
    {
    }
}
