/*
 * Declares StateBlock, a fixed 24-byte sequential layout whose copy and destroy steps hand their
 * raw pointers straight to the Module1 routines jqm and iov.
 */
using System.Runtime.InteropServices;

namespace App.NativeLayouts
{
    struct NativeRef
    {
        public static unsafe void Assign(NativeRef* target, NativeRef* source)
        {
        }
    }

    /// <summary>
    /// Size = 24 fixes the struct at 24 bytes although only one 8-byte field is declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    struct StateBlock
    {
        private long data;

        public static unsafe void CopyFrom(StateBlock* target, StateBlock* source)
        {
            Module1.jqm(target, source);
        }

        public static unsafe void Destroy(StateBlock* block)
        {
            Module1.iov(block);
        }
    }
}
