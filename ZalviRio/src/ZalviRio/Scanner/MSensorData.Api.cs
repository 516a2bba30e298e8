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
    public unsafe partial class MSensorData
    {
        /// <summary>
        /// Throws, so the sensor data type cannot be set or read here. The same holds for the data
        /// index and for the two GetIsLast flags below.
        /// </summary>
        public virtual void SetSensorDataType(MSensorDataTypeEnum iSensorDataType)
        {
            throw new NotSupportedException("IMSensorData.SetSensorDataType is not wrapped in this build.");
        }

        public virtual MSensorDataTypeEnum GetSensorDataType()
        {
            throw new NotSupportedException("IMSensorData.GetSensorDataType is not wrapped in this build.");
        }

        public virtual bool GetIsLastBecauseValidate()
        {
            throw new NotSupportedException("IMSensorData.GetIsLastBecauseValidate is not wrapped in this build.");
        }

        public virtual bool GetIsLastBecauseRelease()
        {
            throw new NotSupportedException("IMSensorData.GetIsLastBecauseRelease is not wrapped in this build.");
        }

        public virtual void SetDataIndex(uint DataIndex)
        {
            throw new NotSupportedException("IMSensorData.SetDataIndex is not wrapped in this build.");
        }

        public virtual uint GetDataIndex()
        {
            throw new NotSupportedException("IMSensorData.GetDataIndex is not wrapped in this build.");
        }

        /// <summary>
        /// A null SensorPosition is passed on as null rather than turned into the origin. Otherwise
        /// X, Y and Z are copied field by field into a GPointDouble, so (1, 2, 3) reaches
        /// Module1.SensorSetPosition as x=1, y=2, z=3 for the handle from getSensorData().
        /// </summary>
        public virtual void SetSensorPosition(MGPointT<double>? SensorPosition)
        {
            Module1.SensorSetPosition(getSensorData(), SensorPosition.HasValue
                ? new GPointDouble { x = SensorPosition.Value.X, y = SensorPosition.Value.Y, z = SensorPosition.Value.Z }
                : null);
        }

        public virtual MGPointT<double>? GetSensorPosition()
        {
            // This mirrors the setter: a null from Module1.SensorGetPosition stays null, and a
            // present value is rebuilt component by component into an MGPointT<double>.
            GPointDouble? p = Module1.SensorGetPosition(getSensorData());
            return p.HasValue ? new MGPointT<double>(p.Value.x, p.Value.y, p.Value.z) : null;
        }

        /// <summary>
        /// The vector's components are copied exactly as given, and nothing here normalizes them,
        /// so a caller passing (0, 0, 2) forwards a vector of length 2.
        /// </summary>
        public virtual void SetSensorDirection(MGVectorT<double>? NormalizedVectorSensorDir)
        {
            Module1.SensorSetDirection(getSensorData(), NormalizedVectorSensorDir.HasValue
                ? new GVector3 { x = NormalizedVectorSensorDir.Value.X, y = NormalizedVectorSensorDir.Value.Y, z = NormalizedVectorSensorDir.Value.Z }
                : null);
        }

        /// <summary>
        /// A null from Module1.SensorGetDirection maps to null, so callers must handle a direction
        /// that was never set.
        /// </summary>
        public virtual MGVectorT<double>? GetSensorDirection()
        {
            GVector3? v = Module1.SensorGetDirection(getSensorData());
            return v.HasValue ? new MGVectorT<double>(v.Value.x, v.Value.y, v.Value.z) : null;
        }

        /// <summary>
        /// Only the kernel call runs; nothing in the body applies MatToMult to the position or
        /// direction handled above.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMSensorData.Transform");
        }

        public virtual unsafe void* get()
        {
            return GetNativePointer();
        }
    }
}
