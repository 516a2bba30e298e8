/*
 * Declares a contract for fitting nominal shapes (plane, cylinder, circle, ellipse, slot, cone,
 * torus) to measured FitPoint sets, plus enums that pick the fit algorithm for planes, slots and
 * tori. Each fit method takes the nominal shape, the points, a method choice and a UnitsProfile,
 * and returns a bool while handing the fitted shape back through an out parameter.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting.Geometry
{
    public interface IGeomFitProvider
    {
        bool DoPlaneFit(Plane nominalPlane, IEnumerable<FitPoint> pointsToFit, PlaneFitMethod planeFitMethod, UnitsProfile unitsProfile, bool lockPlaneOrientation, out Plane actualPlane);

        /// <summary>
        /// The nullable inwardPositiveNormalsOverride gives callers three states: true, false, or
        /// null for no override.
        /// </summary>
        bool DoCylinderFit(Cylinder nominalCylinder, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, CylinderFitMethod cylinderFitMethod, UnitsProfile unitsProfile, bool lockCylinderRadius, bool lockCylinderOrientation, out Cylinder actualCylinder);

        bool DoCircleFit(Circle nominalCircle, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, CircleFitMethod circleFitMethod, UnitsProfile unitsProfile, bool lockCircleRadius, out Circle actualCircle);

        bool DoEllipseFit(Ellipse nominalEllipse, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, EllipseFitMethod ellipseFitMethod, UnitsProfile unitsProfile, out Ellipse actualEllipse);

        /// <summary>
        /// Slot fits take two separate choices, SlotFitMethod for the algorithm and SlotFitType for
        /// the 2D or 3D variant, plus the nominal slot's TypeOfSlot.
        /// </summary>
        bool DoSlotFit(Slot nominalSlot, Slot.TypeOfSlot slotType, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, SlotFitMethod slotFitMethod, SlotFitType slotFitType, UnitsProfile unitsProfile, out Slot actualSlot);

        bool DoConeFit(Cone nominalCone, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, ConeFitMethod coneFitMethod, UnitsProfile unitsProfile, out Cone actualCone);

        bool DoTorusFit(Torus nominalTorus, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, TorusFitMethod torusFitMethod, UnitsProfile unitsProfile, out Torus actualTorus);
    }

    public enum PlaneFitMethod
    {
        /// <summary>
        /// Zero is the default of an unassigned enum value, so an unset PlaneFitMethod reads as
        /// Invalid; the other enums here follow the same pattern.
        /// </summary>
        Invalid = 0,

        LeastSquares = 1,

        MinimumSeparation = 2,

        HighPoint = 3,

        LeastSquaresHighPoint = 4,

        MinimumSeparationHighPoint = 5,

        EqualizedHighPoint = 6
    }

    public enum SlotFitMethod
    {
        Invalid = 0,

        LeastSquares = 1,

        LeastSquaresHighPoint = 2,

        MinimumCircumscribe = 3,

        MaximumInscribe = 4,

        MinimumSeparation = 5
    }

    public enum SlotFitType
    {
        Invalid = 0,

        Slot2D = 1,

        Slot3D = 2,

        Slot3DDirect = 3
    }

    public enum TorusFitMethod
    {
        Invalid = 0,

        LeastSquares = 1,

        LeastSquaresHighPoint = 2,

        MinimumSeparation = 3
    }
}
