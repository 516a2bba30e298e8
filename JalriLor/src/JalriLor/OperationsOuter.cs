/*
 * Public static entry point that passes its arguments unchanged to
 * Operations.ExtractGeometryFromCAD and returns that result, giving callers outside the class
 * access to geometry extraction.
 */
using System;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.CAD;

namespace JalriLor
{
    public class OperationsOuter
    {
        
        public static CADGeometryExtractResults ExtractGeometryFromCADOuter(CADModel cadModelHolder, IntPtr cadModel, NVector pointOnCADModelCADUnits, string entityPath, bool enableSearchForSlot)
        {
            return Operations.ExtractGeometryFromCAD(cadModelHolder, cadModel, pointOnCADModelCADUnits, entityPath, enableSearchForSlot);
        }
    }
   
}
