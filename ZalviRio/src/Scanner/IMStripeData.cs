using System;
using System.Collections.Generic;

using ZalviRio.Math;
using ZalviRio.Point;

namespace ZalviRio.Scanner
{
    /*
	 * @class MStripeData
	 * interface XCLASS_INTERFACE
	 *
	 * Stores a Stripe of point.
	 */
    public interface IMStripeData : IMSensorData, IWrapper ,IDisposable
    {
        // Manipulation of the Strip (including naming conventions)
        void ReSize (uint NumberOfPointsToStore);
        /// <summary>
        /// This is capacity, not the count of points held. Use GetNumberOfPoints for the points
        /// actually stored.
        /// </summary>
        uint GetSize (); // Return the maximum number of points that can be stored
        uint GetNumberOfPoints (); // Return the number of points stored in this instance
        /// <summary>
        /// With one packet as the default, all stored points form a single packet.
        /// </summary>
        void SetNumberOfPoints (uint NumberOfPoints, uint NumberOfPackets = 1);

        MGPointT<double> GetPoint (uint iPointIndex);
        void SetPoint (uint iPointIndex, MGPointT<double> iPoint);

        /// <summary>
        /// A packet is given by its start and end indices inside the point array.
        /// </summary>
        IMSpan<MGPointT<double>> SetPacket (uint iPacketIndex, uint iPacketStart, uint iPacketEnd);

        void Reduce (double DistanceBetweenPoints);
        IMSpan<MGPointT<double>> GetPoints ();

        IMSpan<float> GetInspectionArray ();
        void Transform (IMMatrix3x4 MatToMult);
        void Clip (IMMatrix3x4 Mat, MGVectorT<double> PlaneVector, MGPointT<double> PlaneOrigin);

        uint GetNumberOfPackets ();
        IMSpan<MGPointT<double>> GetPacket (uint PacketIndex);
        void Reverse (); //!< Reverse the stripe and all associated attributes
    }

    public interface IMStripeDataStatic
    {
        int SaveStripes (string iFileName, IList<IMStripeData> iSetOfStripes);

        void LoadStripes (string iFileName, IList<IMStripeData> oSetOfStripes);

    }
}
