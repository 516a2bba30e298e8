using System;

namespace ZalviRio.Scanner
{
    /*
	 * @class MGStripeFilter
	 * @brief Allows to filter insignificant points. Redundant points on get deleted and the full information needed for a polygon generation are conserved
	 */
	
	public interface IMStripeFilter : IWrapper, IDisposable
	{
		/// <summary>
		/// The two trailing arguments are optional and default to 0. iOptionMask is a uint and so
		/// can take MOptions bit values.
		/// </summary>
		void Init(
			double  iHoleSize, 
			uint    iMinNumberOfConsecutivePoints,
			double  iAngleSlopeChange, 
			double  iAngleScanDir, 
			double  iHalfLifeLength,
			double  iDeviation, 
			double  iMaxDist, 
			uint    iOptionMask,  
			double  iMinLen=0, 
			double  iSmallRadius = 0
			);
		
		/// <summary>
		/// Array form: the caller allocates the output arrays and gets the counts back through the
		/// ref arguments.
		/// </summary>
		short FilterStripe(double[] iStripePoints, uint iNbPoint,double[] oFilteredPoints, ref uint oNbFilteredPoints, short[] oPacketPtIndx,ref uint oNbEdgPnt,double[] iScanningDirection);
		bool ShootingLaserPointOptionGet ();
		
		void ShootingLaserPointOptionSet(bool ShootingLaserPointOption);

		/// <summary>
		/// Stripe form of the filter, writing its result into OutputStripe.
		/// </summary>
		short FilterStripe(IMStripeData InputStripe, IMStripeData OutputStripe);
	}

}
