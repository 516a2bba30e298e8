namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFSurfacePoint.</summary>
    public class MFSurfacePointStatic : IMFSurfacePointStatic
    {
    }
}
