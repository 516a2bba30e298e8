/* ==========================================================================
   Class  : IMOutputInformation
   Prefix : M
   ==========================================================================
   Comments : Managed IMOutputInformation Interface
   ========================================================================== */
using System;
using ZalviRio.Back;

namespace ZalviRio.Feature.VWMM
{
    /// <summary>
    /// Records the exit state of a computation. Like the input parameters, it must be disposed by
    /// its owner.
    /// </summary>
    public interface IMOutputInformation : IWrapper, IDisposable
    {
        /// <summary>
        /// Receives the input parameters alongside the exit code and message. iIsComputationForced
        /// defaults to false.
        /// </summary>
        void SetExitInformation(IMInputParameter iInputParameters, MExitCode iExitCode, string iExitMessage, bool iIsComputationForced = false);
        /// <summary>
        /// Names the step currently running, so that an exit reported mid-run can carry the step
        /// where it happened.
        /// </summary>
        void SetCurrentItermediateStep(string iStepName);
        /// <summary>
        /// Clears the name set by SetCurrentItermediateStep.
        /// </summary>
        void ResetItermediateStep();
    }

    /// <summary>
    /// Exit codes are passed out as int. Only 0 and 1 are success values, and every code from 2
    /// upward reports a failure.
    /// </summary>
    public enum MExitCode: int
    {
        /// <summary>
        /// Computation has run successfully
        /// No specific error code is reported
        /// </summary>
        VW_EXIT_CODE__OK = 0,
        /// <summary>
        /// Computation has run successfully with a warning
        /// A minor error code is reported
        /// Result should be taken into account with caution
        /// </summary>
        VW_EXIT_CODE__OK_WITH_WARNING = 1,
        /// <summary>
        /// An unknown error occured but this should not happen
        /// Major error code
        /// </summary>
        VW_EXIT_CODE__UNKNOWN_ERROR = 2,
        /// <summary>
        /// A critical error occured and is reported by the computation
        /// </summary>
        VW_EXIT_CODE__CRITICAL_ERROR = 3,
        /// <summary>
        /// License error
        /// The service should not be avalaible
        /// </summary>
        VW_EXIT_CODE__LICENSE_ERROR = 4,


        /*****************************************************
         *  MAJOR ERROR    :  Infrasturcture errors
         *****************************************************/
        /// <summary>
        /// Major error code :
        ///     An unexpected issue while reading a provided file (simple-path, contxt file, xml)
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - Indicate a mistake in the name of the file
        /// </summary>
        VW_EXIT_CODE__IMPOSSIBLE_TO_READ_FILE = 5,
        /// <summary>
        /// Major error code :
        ///  - Indicate an error while manipulation file
        /// </summary>
        VW_EXIT_CODE__IMPOSSIBLE_TO_WRITE_IN_OUTPUT_DIRECTORY  = 6,

        /*****************************************************
         *  MAJOR ERROR  :  Input file or parameters errors
         *****************************************************/
        /// <summary>
        /// Major error code :
        /// One mandatory input parameter is missing
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - Indicate the list of missing parameters
        /// </summary>
        VW_EXIT_CODE__MISSING_MANDATORY_INPUT_PARAMETER  = 7,
        /// <summary>
        /// Major error code :
        /// One mandatory input data is missing
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - indicate the name of the missing field
        /// </summary>
        VW_EXIT_CODE__MISSING_MANDATORY_INPUT_DATA  = 8,
        /// <summary>
        /// Major error code :
        /// A needed setting is missing
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - indicate the field for which a setting is missing
        /// </summary>
        VW_EXIT_CODE__MISSING_SETTING  = 9, 
        /// <summary>
        /// Major error code :
        /// There is a mistake in one of the input parameter
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - Indicate the name of the input parameter, that comes with a bad value
        /// </summary>
        VW_EXIT_CODE__BAD_INPUT_PARAMETER  = 10,
        /// <summary>
        /// Major error code :
        /// There is a mistake in one of the input geometrical data (nominal data or measurement data)
        /// Cannot be reused without a solution for the user
        /// Automatic possible resolutions :
        ///  - Indicate the name of the input parameter, that comes with a bad value
        /// </summary>
        VW_EXIT_CODE__BAD_INPUT_DATA  = 11, 

        /*****************************************************
         *  MAJOR ERROR  :  INPUT DATA  errors during acquisition
         *****************************************************/
        /// <summary>
        /// Major error code :
        /// There is a mistake in one of the step of point cloud extraction
        /// Cannot be reused without a solution for the user
        /// </summary>
        VW_EXIT_CODE__POINT_CLOUD_EXTRACTION  = 12,
        /// <summary>
        /// Major error code :
        /// The point cloud contains no point
        /// Cannot be reused without a solution for the user
        /// Cannot be reused without a modification of the input data
        /// </summary>
        VW_EXIT_CODE__NO_POINTS_TO_PROCESS = 13,
        /// <summary>
        /// Large error code :
        /// The point cloud do no contain enough points for computation
        /// At least 200 points are required (Security factor x 2 on the maximum Sp 100)
        /// Cannot be reused without a modification of the input data
        /// </summary>
        VW_EXIT_CODE__NOT_ENOUGH_POINTS_TO_PROCESS = 14,
        /// <summary>
        /// Major error code :
        /// The point cloud contains routed surface from extruded model.
        /// The routed surrounding surfaces (grooves..) bring a major uncertainty
        /// This error is only raised for Sp 1st generation type of measurement.
        /// Cannot be reused without a modification of the input data
        /// </summary>
        VW_EXIT_CODE__TOO_SPARSE_INPUT_DATA  = 15,
        /// <summary>
        /// Major error code :
        /// The construction of the mesh has encounter an error
        /// Cannot be reused without a solution for the user
        /// </summary>
        VW_EXIT_CODE__MESH_CREATION  = 16,
        /// <summary>
        /// Major error code :
        /// A mesh created with a list of point and triangle shold contain at least 1 point & 1 triangle
        /// </summary>
        VW_EXIT_CODE__NO_VERTICES_OR_TRIANGLES  = 17,
        /// <summary>
        /// Major error code :
        /// Some points could not be projected on surface or line
        /// Cannot be reused without a solution for the user
        /// </summary>
        VW_EXIT_CODE__IMPOSSIBLE_TO_PROJECT  = 18,

        /*****************************************************
         *  MAJOR ERROR  :  NumericalCalculation errors
         *****************************************************/
        /// <summary>
        ///Result could not be evaluated
        ///Some circle where evaluated with 2 points and not enoough of them were well connected
        /// </summary>
        VW_EXIT_CODE__CANNOT_EVALUATE_RINGBAND_POINTS  = 19,
        /// <summary>
        ///Result could not be evaluated
        ///Some plane where evaluated with 3 points and not enoough of them were well connected
        /// </summary>
        VW_EXIT_CODE__CANNOT_EVALUATE_RINGBAND_PLANE  = 20,
        /// <summary>
        ///Result could not be evaluated
        ///Some circle where evaluated with 2 points and not enoough of them were well connected
        /// </summary>
        VW_EXIT_CODE__CANNOT_EXTRACT_EDGE_POINTS  = 21,
        /// <summary>
        /// Result could not be evaluated
        /// Some circle where evaluated with 2 points and not enoough of them were well connected
        /// </summary>
        VW_EXIT_CODE__CANNOT_EVALUATE_INNER_WALL_CYLINDER  = 22,
        /// <summary>
        /// Indicates that the algorithm failed in computing the result.
        /// The reason for failure may come from an infeasible case (such as a circle defined by 2 points ?), a wrong ordering of the input data
        /// or a figure that the algorithm does not support (an ellipse ?).
        /// </summary>
        VW_EXIT_CODE__CANNOT_COMPUTE_REQUESTED_FEATURE = 23
    };

    /// <summary>
    /// Point roles with fixed values. Values 0 to 7 come from probing, values 8 to 19 come from a
    /// B3D input, and 20 is the fallback for unknown types.
    /// </summary>
    public enum MSurfacePointTypeId
    {      
        /// Standard references points 
        /// - As soon as a probing point is issued from probing file. Such point may be deleted or recreated by valradex.       
        REFERENCE_PT = 0,
        /// - FormPt1 point issued from "zone de probe 1" (rapport)
        PRE_PROBING_PT1 = 1,
        /// - FormPt2 from "zone de probe 2" (rapport)
        PRE_PROBING_PT2 = 2,
        /// - FormPt1 point issued from "ligne probee 1" (rapport)
        PRE_PROBING_FORM_PT1 = 3,
        /// - FormPt2 from "ligne probee 2" (rapport)
        PRE_PROBING_FORM_PT2 = 4,
        /// - MidPt point issued from "milieu de reference" (rapport)
        PRE_PROBING_MID_PT = 5,
        /// - TngPt point issued from "ligne tangante" (rapport)
        PRE_PROBING_TNG_PT = 6,
        /// - CutPt point issued from "ligne d'intersection" (rapport)
        PRE_PROBING_CUT_PT = 7,

        // Points resulting from a B3D input file.          
        FORM_PT1 = 8,
        /// <summary>
        /// FORM_PT2 follows FORM_PT1 with the next value, so the two stay paired.
        /// </summary>
        FORM_PT2 = 9,
        /// <summary>
        /// Corner, mid, tangent and cut roles here mirror the PRE_PROBING_* roles above, with
        /// different values.
        /// </summary>
        CORNER_PT = 10,
        /// <summary>
        /// CORNER_PLN and CORNER_TNG_PT describe the corner by its normal and by its tangent
        /// respectively.
        /// </summary>
        CORNER_PLN = 11, // Corner point from probing : normal
        CORNER_TNG_PT = 12, // Corner point from probing : tng
        /// <summary>
        /// MID_PT has a separate value from EDGE_MID_PT, which is kept for the opposite-sides
        /// height case.
        /// </summary>
        MID_PT = 13,
        EDGE_MID_PT = 14,  // EdgeMidPt for Hauteur opposite sides case
        /// <summary>
        /// TNG_PT and MID_TNG_PT are distinct tangent roles.
        /// </summary>
        TNG_PT = 15,
        MID_TNG_PT = 16,
        /// <summary>
        /// CUT_PT is kept apart from the ON_SECTION_PT and SECTION_PLN section roles.
        /// </summary>
        CUT_PT = 17,
        /// <summary>
        /// ON_SECTION_PT and SECTION_PLN describe a section by its points and by its plane.
        /// </summary>
        ON_SECTION_PT = 18,
        SECTION_PLN = 19,

        /// - unknown point types.       
        UNKNOWN_PT = 20 
    };

}
