/*
 * Holds one probe-offset compensation record: probe center and offset, projected point and normal,
 * signed distance and an edge flag. It converts the record to and from a
 * ProbeOffsetCompensationBundle, and to and from a flat byte layout. GetAsBytes writes a schema
 * byte and then the fields in a fixed order, with a one-byte presence flag before the projected
 * point and before the normal. SetFromBytes reads them back in the same order and returns how many
 * bytes it used, so a caller can step through a larger buffer. IsEqualWithinTolerance compares two
 * records field by field.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using System.Text;
using System.Collections.Generic;



namespace GARSALIA.Data.Metrology
{
    public class ProjectionDataByteable : IByteable
    {
        public NVector probeCenter = new NVector();
        public double probeOffset;
        public NVector projectedPoint = new NVector();
        public NUnitVector projectedNormal = new NUnitVector();
        public double signedDistance;
        public bool edgeProjection;
        /// <summary>
        /// Schema byte that GetAsBytes writes first; SetFromBytes reads edgeProjection only when
        /// the stored schema is above 1.
        /// </summary>
        [NonSerialized]
        const byte saveSchema = 2;

        public ProjectionDataByteable()
        {

        }

        /// <summary>
        /// Takes the center, offset, point, normal and edge flag from the bundle's input and the
        /// signed distance from its result.
        /// </summary>
        public ProjectionDataByteable(ProbeOffsetCompensationBundle bundle)
        {
            probeCenter = bundle.ProbeCompInput.probeCenter;
            probeOffset = bundle.ProbeCompInput.probeOffset;
            projectedPoint = bundle.ProbeCompInput.projectionResults.point;
            projectedNormal = bundle.ProbeCompInput.projectionResults.normal;
            signedDistance = bundle.ProbeCompResult.signedDistance;
            edgeProjection = bundle.ProbeCompInput.projectionResults.edgeProjection;
        }

        /// <summary>
        /// Reverses the bundle constructor, building a new input and result from the stored fields.
        /// </summary>
        public ProbeOffsetCompensationBundle GetProbeOffsetCompensationBundle()
        {
            var probeCompInput = new ProbeOffsetCompensationInput
            {
                probeCenter = probeCenter,
                probeOffset = probeOffset,
                projectionResults = new PointAndNormal() { point = projectedPoint, normal = projectedNormal, edgeProjection = edgeProjection }
            };

            return new ProbeOffsetCompensationBundle(probeCompInput, new ProbeOffsetCompensationResult { signedDistance = signedDistance });
        }

        public byte[] GetAsBytes()
        {
            // Layout is schema, center, 8-byte offset, flag and point, flag and normal, 8-byte
            // distance and a 1-byte edge flag, in the order SetFromBytes expects.
            var saveSchemeB = new byte[1] { saveSchema };
            var probeCenterB = probeCenter.GetAsBytes();
            var probeOffsetB = BitConverter.GetBytes(probeOffset);
            // Flag 1 means the point bytes follow and flag 0 means they are absent; the array
            // placed in the list for a null point is null.
            var projectedPointNull = new byte[1] { (byte)(projectedPoint is null ? 0 : 1) };
            var projectedPointB = projectedPoint?.GetAsBytes();
            var projectedNormalNull = new byte[1] { (byte)(projectedNormal is null ? 0 : 1) };
            var projectedNormalB = projectedNormal?.GetAsBytes();
            var signedDistanceB = BitConverter.GetBytes(signedDistance);
            var edgeProjecttionB = BitConverter.GetBytes(edgeProjection);
            var resultList = new List<byte[]> { saveSchemeB, probeCenterB, probeOffsetB, projectedPointNull, projectedPointB, projectedNormalNull, projectedNormalB, signedDistanceB, edgeProjecttionB };
            return ByteArrayHelper.ConcatByteArrays(resultList);
        }

        public int SetFromBytes(byte[] buf, int bufPos)
        {
            var bufLenBefore = 0;
            var saveSchemeL = buf[bufPos];
            bufLenBefore += 1;
            // The nested reader returns its own length, so the cursor advances by whatever the
            // vector encoding uses.
            bufLenBefore += probeCenter.SetFromBytes(buf, bufPos + bufLenBefore);

            probeOffset = BitConverter.ToDouble(buf, bufPos + bufLenBefore);
            bufLenBefore += 8;
            // The post-increment consumes the presence flag before the point is read, whatever the
            // flag's value.
            if (buf[bufPos + bufLenBefore++] == 1)
            {
                bufLenBefore += projectedPoint.SetFromBytes(buf, bufPos + bufLenBefore);
            }
            else
            {
                // A 0 flag means no point bytes were written, so the cursor moves past only the
                // flag.
                projectedPoint = null;
            }
            if (buf[bufPos + bufLenBefore++] == 1)
            {
                bufLenBefore += projectedNormal.SetFromBytes(buf, bufPos + bufLenBefore);
            }
            else
            {
                projectedNormal = null;
            }

            signedDistance = BitConverter.ToDouble(buf, bufPos + bufLenBefore);
            bufLenBefore += 8;

            // A schema-1 buffer has no edge byte, so edgeProjection keeps its current value and
            // the record is one byte shorter.
            if (saveSchemeL > 1)
            {
                edgeProjection = BitConverter.ToBoolean(buf, bufPos + bufLenBefore);
                bufLenBefore += 1;
            }

            // The count includes the schema and flag bytes, so bufPos plus this value is where the
            // next record begins.
            return bufLenBefore;
        }

        /// <summary>
        /// Each vector and double must match within 1e-14, a null point or normal matches only a
        /// null, and the edge flag must be exactly equal.
        /// </summary>
        public bool IsEqualWithinTolerance(ProjectionDataByteable other)
        {
            if (!probeCenter.IsEqualWithinTolerance(other.probeCenter, 1e-14))
            {
                return false;
            }
            if (!probeOffset.IsEqualWithinTolerance(other.probeOffset, 1e-14))
            {
                return false;
            }
            if ((projectedPoint is null) && !(other.projectedPoint is null))
            {
                return false;
            }
            if (!(projectedPoint is null) && (other.projectedPoint is null))
            {
                return false;
            }
            if (!(projectedPoint is null) && !(other.projectedPoint is null) && !projectedPoint.IsEqualWithinTolerance(other.projectedPoint, 1e-14))
            {
                return false;
            }
            if ((projectedNormal is null) && !(other.projectedNormal is null))
            {
                return false;
            }
            if (!(projectedNormal is null) && (other.projectedNormal is null))
            {
                return false;
            }
            if (!(projectedNormal is null) && !(other.projectedNormal is null) && !projectedNormal.IsEqualWithinTolerance(other.projectedNormal, 1e-14))
            {
                return false;
            }
            if (!signedDistance.IsEqualWithinTolerance(other.signedDistance, 1e-14))
            {
                return false;
            }
            if (edgeProjection != other.edgeProjection)
            {
                return false;
            }
            return true;
        }

    }
}
