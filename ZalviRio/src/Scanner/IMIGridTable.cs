using System;
using System.Collections.Generic;

using ZalviRio.Cloud;
using ZalviRio.General;
using ZalviRio.Mesh;

namespace ZalviRio.Scanner
{
    /// <summary>
    /// Result of checking a stripe against a grid table. The codes run 0 to 5 plus 255, and only 0
    /// means compatible; 256 to 260 are the insertion outcomes (fail, reverse, continue, new mesh).
    /// </summary>
    public enum MGridStripeInsertion 
	{
		 CompatibleStripe = 0,		// Compatible stripe
		 IncompatibleEndingStripe = 1,		// Incompative because it is the ending stripe
		 IncompatibleStripeDirection = 2,		// Incompative because switch of  scanning sign
		 IncompatibleStripeMovement = 3,		// Incompatible because deviation between 2 scanning stripes is
		 IncompatibleRevertedStripe = 4,		// Incompatible because second stripe has a reverted scanning direction
		 /// <summary>
		 /// Its name marks this code as a warning, yet its own comment calls the stripe
		 /// incompatible.
		 /// </summary>
		 WarningImmobileScanningPosition = 5,		// Incompatible because scanning position is immobile from one stripe to the next
		 InvalidStripe = 255,		// Invalid stipe, do not use it
		 MG_STRIPE_INSERT_FAIL = 256,
		 MG_STRIPE_INSERT_REVERSE = 257,
		 MG_STRIPE_INSERT_CONTINUE_LEFT = 258,
		 MG_STRIPE_INSERT_CONTINUE_RIGHT = 259,
		 MG_STRIPE_INSERT_NEW_MESH = 260,
    }

	/*
	 * @class MIGridTable
	 * interface XCLASS_INTERFACE
	 *
	 * Stores a list of grids of same size
	 */
	
	public interface IMIGridTable : IWrapper, IDisposable
	{
		 /// <summary>
		 /// Returns a value of the enum above, so callers compare it against CompatibleStripe
		 /// rather than treating it as a bool.
		 /// </summary>
		 MGridStripeInsertion  IsCompatible(IMStripeData     iStripe, double       iMaxGridAngle);
		 bool AddStripe (IMStripeData       iStripe);

		 uint GetNumberOfGrids ();
		
		 double GetGridSize ();
		
		 int GetSmoothingFactor ();
		
		 double GetMaxMergingDist ();
		
		 /// <summary>
		 /// Both the cloud and the progress callback are optional and default to null.
		 /// </summary>
		 void ValidateCurrentGrid (IMGCloud ioCloudToEvaluate = null, ProgressDelegate ipThermo = null);

		 void MergeCurrentGrid ();

		 uint GetAllValidPolys(IList<IMGPolyhedron>  oPolys,bool iAttachExtraDataOnVertices = false, ProgressDelegate ipThermo = null);
		 /// <summary>
		 /// With iOnlyChanged set, the output is limited by that flag. The list is filled into
		 /// oPolys and the returned uint is a count.
		 /// </summary>
		 uint GetAllPolys     (IList<IMGPolyhedron> oPolys,bool iOnlyChanged,                        bool iAttachExtraDataOnVertices = false,  ProgressDelegate ipThermo = null);

		 uint GetAllValidClouds(IList<IMGCloud> oClouds, ProgressDelegate ipThermo=null);
		
		 bool AreGridsValid ();
		
		 void Transfer (IMIGridTable iGridTableToTransfer);

		 bool IsMisaligned(IMStripeData iStripe, double iMaxDistToGrid, double iMaxCosAngle);

		 int SaveToFile(string iFileName);
		 int LoadFromFile(string iFileName);
	};

	/// <summary>
	/// Factory for grid tables. One overload takes explicit grid options and the other takes only
	/// the grid size.
	/// </summary>
	public interface IMIGridTableStatic
	{
		IMIGridTable Create (double iGridSize,IMGridOptions iGridOptions);
		IMIGridTable Create(double iGridSize);
	}
}
