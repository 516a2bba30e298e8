namespace ZalviRio.Feature
{
    using global::System;
    
    /// <summary>Class MFSphere.</summary>
    public class MFSphereStatic : IMFSphereStatic
    {
    }
}
