/*
 * Defines logging callback signatures and the contract for a GD&T analysis engine: full check
 * evaluation, single form-check evaluation and translation-provider setup.
 */
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.GDT
{
    public delegate void LogMethod(string message);
    public delegate void LogMethodEx(string message, Exception e);

    public interface IGDTAnalysis
    {
        GDTResults EvaluateGDT(GDTCheck primaryGDTCheck, List<GDTCheck> relatedGDTChecks, UnitsProfile units, GDTEvaluationMethods evalMethod);
        /// <summary>
        /// The result value and error text come back through ref parameters, which C# requires
        /// callers to assign before the call.
        /// </summary>
        bool EvaluateSimpleFormCheck(GDTSimpleFormCheckType checkType, IEnumerable<GDTMeasurement> measurements, GeometryBase nominalGeom, UnitsProfile units, GDTEvaluationMethods evalMethod, ref double evalResult, ref string errMsg);
        void SetTranslationProvider(ITranslate translate);
        void DumpProviderErrorStringsAsResx();
    }


   
}
