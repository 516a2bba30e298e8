/*
 * Holds a ray as a wrapped start point, a wrapped unit normal and an optional length, and converts
 * to and from the geometry Ray type.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using System;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Ray details")]
    public class IN_Ray : ScriptableObject
    {
        public IN_Ray(Ray ray) : this(new IN_NVector(ray.startPoint), new IN_UnitVector(ray.normal), ray.Length) { }
        public IN_Ray(IN_NVector start, IN_UnitVector normal, double? length)
        {
            StartPoint = start;
            Normal = normal;
            Length = length;
        }

        public IN_NVector StartPoint { get; set; }

        public IN_UnitVector Normal { get; set; }

        public double? Length { get; set; }

        public Ray Convert()
        {
            // Rebuilds a Ray from the point held in StartPoint and the UnitVector property of
            // Normal. Length is passed through unchanged, including null.
            return new Ray(StartPoint.GetNVector(), Normal.UnitVector, Length);
        }
    }
}
