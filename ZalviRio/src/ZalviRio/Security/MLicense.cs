/*
 * Forwards two license calls to Module1 and returns their int results unchanged.
 */
namespace ZalviRio.Security
{
    using global::System;
    using global::System.Runtime.InteropServices;
    
    public partial class MLicense : IMLicenseStatic
    {
        
        public virtual int
        /* System.Int32   */ ActiveLastLicense()
        {
            return Module1.bve();
        }
        
        public virtual int
        /* System.Int32    */ ReleaseLicense()
        {
            return Module1.bvd();
        }
    }
}
