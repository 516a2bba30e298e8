namespace ZalviRio.General
{
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    
    [NativeCppClassAttribute()]
    [StructLayoutAttribute(LayoutKind.Sequential, Size=24)]
    internal struct ZalroRo
    {
        /// <summary>
        /// This provides the 8 bytes of storage inside a fixed 24-byte native layout.
        /// </summary>
        private long storage;
        
        [SpecialName()]
        public static unsafe void
        /* System.Void */ CopyFrom(ZalroRo* target, ZalroRo* source)
        {
            // Copying must go through CopyZalroRo; a plain struct copy would only duplicate the raw bytes.
            Module1.CopyZalroRo(target, source);
        }
        
        [SpecialName()]
        public static unsafe void
        /* System.Void */ Destroy(ZalroRo* target)
        {
            Module1.DestroyZalroRo(target);
        }
    }
}
