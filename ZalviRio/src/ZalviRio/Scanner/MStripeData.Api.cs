// Members of the interface this class implements that the wrapper source lacks (lost from the
// decompiled wrapper). Members the jobs use go to the kernel stand-in (which computes nothing and
// returns empty results); the others are not wrapped in this build.
using System;
using System.Collections.Generic;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;
using ZalviRio.Security;

namespace ZalviRio.Scanner
{
    public unsafe partial class MStripeData
    {
        public virtual uint GetSize()
        {
            Module1.StripePoints(getStripeData(), out uint count);
            return count;
        }

        public virtual uint GetNumberOfPoints()
        {
            Module1.StripePoints(getStripeData(), out uint count);
            return count;
        }

        public virtual void SetNumberOfPoints(uint NumberOfPoints, uint NumberOfPackets = 1)
        {
            // Room for the points, all at the origin; the packets are filled through SetPacket.
            Module1.StripeSetNumberOfPoints(getStripeData(), NumberOfPoints);
        }

        public virtual MGPointT<double> GetPoint(uint iPointIndex)
        {
            throw new NotSupportedException("IMStripeData.GetPoint is not wrapped in this build.");
        }

        public virtual void SetPoint(uint iPointIndex, MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMStripeData.SetPoint is not wrapped in this build.");
        }

        public virtual IMSpan<MGPointT<double>> SetPacket(uint iPacketIndex, uint iPacketStart, uint iPacketEnd)
        {
            // Points iPacketStart..iPacketEnd (inclusive) of the stripe, written in place.
            GPointDouble* points = Module1.StripePoints(getStripeData(), out uint count);
            if (points == null || iPacketStart > iPacketEnd || iPacketEnd >= count)
            {
                throw new ArgumentOutOfRangeException(nameof(iPacketEnd), "The packet lies outside the stripe's points.");
            }
            return new PointSpan(points + iPacketStart, iPacketEnd - iPacketStart + 1);
        }

        public virtual IMSpan<MGPointT<double>> GetPoints()
        {
            GPointDouble* points = Module1.StripePoints(getStripeData(), out uint count);
            return new PointSpan(points, count);
        }

        public virtual IMSpan<float> GetInspectionArray()
        {
            throw new NotSupportedException("IMStripeData.GetInspectionArray is not wrapped in this build.");
        }

        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMStripeData.Transform");
        }

        public virtual void Clip(IMMatrix3x4 Mat, MGVectorT<double> PlaneVector, MGPointT<double> PlaneOrigin)
        {
            throw new NotSupportedException("IMStripeData.Clip is not wrapped in this build.");
        }

        public virtual uint GetNumberOfPackets()
        {
            throw new NotSupportedException("IMStripeData.GetNumberOfPackets is not wrapped in this build.");
        }

        public virtual IMSpan<MGPointT<double>> GetPacket(uint PacketIndex)
        {
            throw new NotSupportedException("IMStripeData.GetPacket is not wrapped in this build.");
        }
    }
}
