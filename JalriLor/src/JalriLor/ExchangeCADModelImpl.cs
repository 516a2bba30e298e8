/*
 * Holds a raw native model pointer in a public field, with no other logic.
 */
using System;

namespace JalriLor
{
    public class ExchangeCADModelImpl
    {
        public IntPtr ModelPointer;
    }
}
