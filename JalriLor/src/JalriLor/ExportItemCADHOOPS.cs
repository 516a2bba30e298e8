/*
 * Extends ExportItemCAD with one public field that carries a native model pointer.
 */
using System;
using GARSALIA.CAD;


namespace JalriLor
{
    public class ExportItemCADHOOPS : ExportItemCAD
    {
        public IntPtr ModelPtr;
    }
}
