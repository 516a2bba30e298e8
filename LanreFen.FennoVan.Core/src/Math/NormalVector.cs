using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math {
    /// <summary>
    /// A direction in 3D. The constructors and the non-unit-returning operators keep the length at
    /// 1, but the default constructor, the indexer setter and the fields themselves allow other
    /// values.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class NormalVector {
        /// <summary>
        ///     Create a new zero vector
        /// </summary>
        public NormalVector() { }

        /// <summary>
        ///     Create a normal vector from three components
        /// </summary>
        public NormalVector(double x, double y, double z) {
            // Every component is divided by the length. For (3,0,4) the length is 5, which gives
            // (0.6,0,0.8).
            var lenSq = (x * x) + (y * y) + (z * z);
            if(lenSq <= 0) {
                return;
            }
            var len = BfMath.Sqrt(lenSq);
            this._x = x / len;
            this._y = y / len;
            this._z = z / len;
        }

        /// <summary>
        ///     Copy constructor.
        /// </summary>
        public NormalVector(NormalVector vector) {
            this._x = vector._x;
            this._y = vector._y;
            this._z = vector._z;
        }

        /// <summary>
        ///     Create a normal vector from a general vector. The input is normalized.
        /// </summary>
        public NormalVector(Vector vector) : this(vector.X, vector.Y, vector.Z) { }


        /// <summary>
        ///     A unit vector in the x-direction.
        /// </summary>
        public static NormalVector UnitX => new NormalVector(1, 0, 0);

        /// <summary>
        ///     A unit vector in the y-direction.
        /// </summary>
        public static NormalVector UnitY => new NormalVector(0, 1, 0);

        /// <summary>
        ///     A unit vector in the z-direction.
        /// </summary>
        public static NormalVector UnitZ => new NormalVector(0, 0, 1);


        public double X => this._x;


        public double Y => this._y;


        public double Z => this._z;


        /// <summary>
        ///     Returns the largest component of the vector.
        /// </summary>
        public double Max => BfMath.Max(this._x, this._y, this._z);


        /// <summary>
        ///     Return the index of the component (x->0, y->1, z->2)  with the biggest absolute number.
        /// </summary>
        public int AbsMaxIndex {
            // On ties the lower index wins, so (0.6,-0.6,0.5) gives 0.
            get {
                if(BfMath.Abs(this._x) >= BfMath.Abs(this._y) && BfMath.Abs(this._x) >= BfMath.Abs(this._z)) {
                    return 0;
                }
                else {
                    return BfMath.Abs(this._y) >= BfMath.Abs(this._z) ? 1 : 2;
                }
            }
        }


        /// <summary>
        ///     Returns the smallest component of the vector.
        /// </summary>
        public double Min => BfMath.Min(this._x, this._y, this._z);


        /// <summary>
        ///     Return the index of the smallest component (x->0, y->1, z->2).
        /// </summary>
        public int MinIndex {
            // Uses signed values, not absolute ones. On ties the lower index wins.
            get {
                if(this._x <= this._y && this._x <= this._z) {
                    return 0;
                }
                return this._y <= this._z ? 1 : 2;
            }
        }


        /// <summary>
        ///     Whether any component is NaN (not a number).
        /// </summary>
        public bool HasNaN => double.IsNaN(this._x) || double.IsNaN(this._y) || double.IsNaN(this._z);


        /// <summary>
        ///     Whether all components are zero.
        /// </summary>
        public bool IsZero => BfMath.IsZero(this._x) && BfMath.IsZero(this._y) && BfMath.IsZero(this._z);


        /// <summary>
        ///     Number of components in the vector, hard coded to 3.
        /// </summary>
        public int Count => 3;


        /// <summary>
        ///     Create a regular vector from this normal vector.
        /// </summary>
        public Vector ToVector() {
            return new Vector(this._x, this._y, this._z);
        }


        /// <summary>
        ///     Create a point from this normal vector.
        /// </summary>
        public Point ToPoint() {
            return new Point(this._x, this._y, this._z);
        }


        /// <summary>
        ///     Create a Polar representation of the (normal) vector.
        /// </summary>
        public PolarVector ToPolar() {
            // Returns the radius in the XY plane, the azimuth from atan2(y,x) and z as it stands.
            return new PolarVector(BfMath.Sqrt((this._x * this._x) + (this._y * this._y)), BfMath.Atan2(this._y, this._x), this._z);
        }


        /// <summary>
        ///     Create a spheric representation of the (normal) vector.
        /// </summary>
        public SphericVector ToSpheric() {
            double phi, theta;
            // On the z axis the azimuth is undefined, so it is fixed at 0 and phi is set to 0 or
            // pi depending on the sign of z.
            if(BfMath.IsZero(this.X) && BfMath.IsZero(this.Y)) {
                phi = this._z < 0 ? System.Math.PI : 0;
                theta = 0;
            }
            else {
                theta = BfMath.Atan2(this._y, this._x);
                // phi is measured from +z. acos(z) is valid here because the length is 1.
                phi = BfMath.Acos(this._z);
            }
            return new SphericVector(1.0, phi, theta);
        }



        /// <summary>
        ///     Computes the cross product between the two normal vectors.
        /// </summary>
        public NormalVector CrossP(NormalVector b) {
            // The result is normalized, so only the direction of the cross product is kept. For
            // (1,0,0)×(0,1,0) this gives (0,0,1).
            return new NormalVector((this._y * b._z) - (b._y * this._z), (this._z * b._x) - (b._z * this._x), (this._x * b._y) - (b._x * this._y));
        }


        /// <summary>
        ///     Computes the cross product between this normal vector and a regular vector.
        /// </summary>
        public Vector CrossP(Vector b) {
            return new Vector((this._y * b.Z) - (b.Y * this._z), (this._z * b.X) - (b.Z * this._x), (this._x * b.Y) - (b.X * this._y));
        }


        /// <summary>
        ///     Computes the cross product between this normal vector and a point.
        /// </summary>
        public Vector CrossP(Point b) {
            return new Vector((this._y * b.Z) - (b.Y * this._z), (this._z * b.X) - (b.Z * this._x), (this._x * b.Y) - (b.X * this._y));
        }


        /// <summary>
        ///     Computes the cross product of vector a and b and replaces the contents of this vector with the result.
        /// </summary>
        public void ReplaceThisWithCrossPOf(Vector a, Vector b) {
            // Replaces the components in place with a×b scaled to unit length. Other references to
            // this instance see the change.
            var x = (a.Y * b.Z) - (b.Y * a.Z);
            var y = (a.Z * b.X) - (b.Z * a.X);
            var z = (a.X * b.Y) - (b.X * a.Y);
            var len = 1.0 / BfMath.Sqrt((x * x) + (y * y) + (z * z));
            this._x = x * len;
            this._y = y * len;
            this._z = z * len;
        }


        /// <summary>
        ///     Human readable string representation of the vector.
        /// </summary>
        public override string ToString() {
            return $"[{this._x}, {this._y}, {this._z}]";
        }

        #region modifying operations

        /// <summary>
        ///     Turns the vector around without changing its length.
        /// </summary>
        public NormalVector Reverse() {
            // Changes this instance and returns it, so chained calls act on the same object.
            this._x = -this._x;
            this._y = -this._y;
            this._z = -this._z;
            return this;
        }


        /// <summary>
        ///     This vector projected onto a plane. The planeNormal must be normalized.
        /// </summary>
        public Vector ProjectOnPlane(NormalVector planeNormal) {
            // Computes v - (v·n)n. For v=(0.6,0,0.8) and n=UnitZ this gives (0.6,0,0). The result
            // is a Vector because its length is usually below 1.
            return this - this * planeNormal * planeNormal;
        }


        /// <summary>
        ///     Rotates the vector around an axis in a right hand direction
        /// </summary>
        /// <param name="axis">The axis to rotate around. Does not need to be normalized but cannot be zero.</param>
        /// <param name="angle">Angle in radians to rotate.</param>
        /// <returns>A new vector that is the result of the input vector rotated around the axis.</returns>
        public NormalVector Rotate(NormalVector axis, double angle) {
            // Rotates as a plain Vector, then normalizes again to remove rounding drift.
            return new NormalVector(((Vector) this).Rotate(axis, angle));
        }


        /// <summary>
        ///     Create a 3 by 3 skew-symmetric matrix from this (normal) vector.
        /// </summary>
        public Matrix ToSkewSymmetric() {
            return Matrix.CreateSkewSymmetric((Vector) this);
        }

        #endregion
        #region predicates

        /// <summary>
        ///     Tests if this vector is parallel with another one within a tolerance.
        /// </summary>
        /// <param name="b">Vector to test against. This vector must also be a normal vector.</param>
        /// <param name="tolerance"></param>
        public bool IsParallelTo(NormalVector b, double tolerance = 1e-6) {
            // The tolerance applies to the squared cross-product length, which is sin² of the
            // angle between the vectors. A tolerance of 1e-6 therefore accepts angles up to about
            // 1e-3 rad, whether the vectors point the same way or opposite ways.
            var r1 = (this.Y * b.Z) - (b.Y * this.Z);
            var r2 = (this.Z * b.X) - (b.Z * this.X);
            var r3 = (this.X * b.Y) - (b.X * this.Y);
            return BfMath.IsZero((r1 * r1) + (r2 * r2) + (r3 * r3), tolerance);
        }

        /// <summary>
        ///     Tests if this vector is perpendicular with another one within a tolerance.
        /// </summary>
        /// <param name="b">Vector to test against. This vector must also be a normal vector.</param>
        /// <param name="tolerance"></param>
        public bool IsPerpendicularTo(NormalVector b, double tolerance = 1e-6) {
            // For unit vectors the dot product is the cosine of the angle, so this tests that the
            // cosine is within the tolerance of zero.
            return BfMath.IsZero(this * b, tolerance);
        }


        /// <summary>
        ///     Checks if the two vectors are parallel or antiparallel.
        /// </summary>
        public int GetParallelDirection(NormalVector b) {
            // For unit vectors, |a-b|² = 2-2cos. It exceeds 1 once the angle passes 60°, so the
            // answer is -1 above 60° and 1 at or below it. This only separates the two directions
            // when the vectors are close to parallel.
            var v = new Vector(this._x - b._x, this._y - b._y, this._z - b._z);
            return v.Length > 1 ? -1 : 1;
        }


        /// <summary>
        ///     Checks if this vector is parallel to another vector of any length.
        /// </summary>
        public bool IsParallelTo(Vector b) {
            // b is not normalized, so the cross-product length scales with |b|², and the default
            // tolerance of BfMath.IsZero applies to that scaled value.
            var r1 = (this.Y * b.Z) - (b.Y * this.Z);
            var r2 = (this.Z * b.X) - (b.Z * this.X);
            var r3 = (this.X * b.Y) - (b.X * this.Y);
            return BfMath.IsZero((r1 * r1) + (r2 * r2) + (r3 * r3));
        }

        #endregion
        #region angles

        /// <summary>
        ///     Angle between this vector and another vector of any length.
        /// </summary>
        public double AngleTo(Vector b) {
            // b is normalized first so that the dot product is a cosine. The result lies in [0,
            // pi] and is unsigned.
            var normal = b.ToNormal();
            return BfMath.Acos(this * normal);
        }


        /// <summary>
        ///     Angle between this vector and another normal vector.
        /// </summary>
        public double AngleTo(NormalVector b) {
            return BfMath.Acos(this * b);
        }


        /// <summary>
        ///     Angle between this vector and another vector of any length in a given plane. The angle is signed based on the
        ///     plane normal.
        /// </summary>
        public double AngleToInPlane(Vector b, NormalVector normal) {
            var proA = this.ProjectOnPlane(normal);
            var proB = b.ProjectOnPlane(normal);
            // When b is parallel to the plane normal, its projection has no direction, so the
            // method returns 0 before normalizing.
            if(b.CrossP(normal).Length < 1.0e-6) {
                return 0;
            }
            // Normalized after projecting, so the angle is measured between the in-plane
            // directions only.
            var vA = proA.ToNormal();
            var vB = proB.ToNormal();
            var cross = vA.CrossP(vB);
            var angle = BfMath.Acos(vA * vB);
            // The sign comes from whether vA×vB points along or against the plane normal. It is
            // positive for a counter-clockwise turn seen from the tip of the normal.
            return normal * cross < 0.0 ? -angle : angle;
        }

        /// <summary>
        ///     Angle between this vector and another normal vector in a given plane. The angle is signed based on the
        ///     plane normal.
        /// </summary>
        public double AngleToInPlane(NormalVector b, NormalVector normal) {
            // Unlike the Vector overload, this one does not check for b parallel to the normal
            // before normalizing.
            var proA = this.ProjectOnPlane(normal);
            var proB = b.ProjectOnPlane(normal);
            var vA = proA.ToNormal();
            var vB = proB.ToNormal();
            var cross = vA.CrossP(vB);
            var angle = BfMath.Acos(vA * vB);
            return normal * cross < 0.0 ? -angle : angle;
        }

        /// <summary>
        ///     Angle between this vector and another vector of any length. If the angle becomes to small,
        ///     the new vector that is calculated based on the cross product is to small. In this case the
        ///     new vector will be a direction vector that is perpendicular to this vector only, non-orthogonal.
        /// </summary>
        public double AngleTo(Vector b, out NormalVector turnDirection) {
            var nb = b.ToNormal();
            var cross = this.CrossP(nb);
            var dot = this * nb;
            // Near-parallel vectors give a cross product with no usable direction, so an arbitrary
            // perpendicular is used as the turn axis instead.
            if(this.IsParallelTo(b)) {
                turnDirection = this.GetPerpendicularVector();
            }
            else {
                // The cross product was already normalized by the NormalVector constructor.
                turnDirection = cross;
            }
            return BfMath.Acos(dot);
        }


        /// <summary>
        ///     Angle between this vector and another normal vector. If the angle becomes to small,
        ///     the new vector that is calculated based on the cross product is to small. In this case the
        ///     new vector will be a direction vector that is perpendicular to this vector only, non-orthogonal.
        /// </summary>
        public double AngleTo(NormalVector b, out NormalVector turnDirection) {
            var cross = this.CrossP(b);
            var dot = this * b;
            if(this.IsParallelTo(b, 1e-6)) {
                turnDirection = this.GetPerpendicularVector();
            }
            else {
                turnDirection = cross;
            }
            return BfMath.Acos(dot);
        }

        #endregion


        /// <summary>
        ///     Creates a vector that is perpendicular to this one.
        /// </summary>
        public NormalVector GetPerpendicularVector() {
            // The helper vector is placed on an axis other than the dominant component of this
            // vector, so its projection onto the plane cannot vanish. The 10.0 does not matter
            // because the result is normalized.
            var i = this.AbsMaxIndex;
            var v = Vector.Zero;
            if(i == 0) {
                v.Y = 10.0;
            }
            if(i == 1) {
                v.Z = 10.0;
            }
            if(i == 2) {
                v.X = 10.0;
            }

            return v.ProjectOnPlane(this).ToNormal();
        }

        /// <summary>
        /// Computes the average normal vector for a set of points. Can be used to compute one average normal vector per vertex of a polygon.  
        /// </summary>
        /// <param name="normalVectorsPerPoint">A list of normal vectors</param>
        /// <returns>The average normal vector of the normal vectors</returns>
        public static NormalVector ComputeAverageNormal(List<List<NormalVector>> normalVectorsPerPoint) {
            // Each inner list is averaged and normalized first, so every group counts equally
            // however many normals it holds. For example, groups {UnitX, UnitX, UnitX} and {UnitY}
            // give (0.707,0.707,0), not a result tilted towards X.
            var n = new Vector(0, 0, 0);
            foreach(var normalVectors in normalVectorsPerPoint) {
                n += (Vector) ComputeAverageNormal(normalVectors);
            }
            return n.ToNormal();
        }

        /// <summary>
        /// Computes the average vector of a given list of normalVectors. 
        /// </summary>
        /// <param name="normalVectors">A list of NormalVectors</param>
        /// <returns>A NormalVector which is the average of the normalVectors</returns>
        public static NormalVector ComputeAverageNormal(List<NormalVector> normalVectors) {
            // The sum of the unit vectors is normalized, which gives the mean direction. Opposite
            // inputs cancel out, so {UnitX, -UnitX} sums to zero.
            var n = new Vector(0, 0, 0);
            foreach(var normalVector in normalVectors) {
                n += (Vector) normalVector;
            }
            return n.ToNormal();
        }


        /// <summary>
        ///     Vector copy/clone method.
        /// </summary>
        public NormalVector Clone() {
            return new NormalVector(this);
        }


        /// <summary>
        ///     Computes the difference between the xyz components of the two vectors.
        /// </summary>
        public static NormalVector operator -(NormalVector a, NormalVector b) {
            // The difference is normalized, so only its direction is kept. UnitX - UnitY gives
            // (0.707,-0.707,0).
            return new NormalVector(a._x - b._x, a._y - b._y, a._z - b._z);
        }


        /// <summary>
        ///     Subtracts a scalar from each xyz component and returns the result as a regular vector.
        /// </summary>
        public static Vector operator -(NormalVector a, double b) {
            return new Vector(a._x - b, a._y - b, a._z - b);
        }


        /// <summary>
        ///     Subtracts each xyz component of a normal vector from a scalar and returns the result as a regular vector.
        /// </summary>
        public static Vector operator -(double b, NormalVector a) {
          return new Vector(b - a._x, b - a._y, b - a._z);
        }


        /// <summary>
        ///     Negates all components of the target vector.
        /// </summary>
        public static NormalVector operator -(NormalVector a) {
            return new NormalVector(-a._x, -a._y, -a._z);
        }


        /// <summary>
        ///     Computes the add product between the xyz components of the two vectors.
        /// </summary>
        public static Vector operator +(NormalVector a, NormalVector b) {
            // Returns a Vector because the sum of two unit vectors is generally not of unit
            // length.
            return new Vector(a._x + b._x, a._y + b._y, a._z + b._z);
        }


        /// <summary>
        ///     Adds a scalar to each xyz component of a normal vector and returns the result as a regular vector.
        /// </summary>
        public static Vector operator +(NormalVector a, double b) {
            return new Vector(a._x + b, a._y + b, a._z + b);
        }


        /// <summary>
        ///     Adds a scalar to each xyz component of a normal vector and returns the result as a regular vector.
        /// </summary>
        public static Vector operator +(double b, NormalVector a) {
            return new Vector(a._x + b, a._y + b, a._z + b);
        }


        /// <summary>
        ///     Dot product between two normal vectors
        /// </summary>
        public static double operator *(NormalVector a, NormalVector b) {
            return (a._x * b._x) + (a._y * b._y) + (a._z * b._z);
        }


        /// <summary>
        ///     Dot product between a normal vector and a point.
        /// </summary>
        public static double operator *(NormalVector a, Point b) {
            return (a._x * b.X) + (a._y * b.Y) + (a._z * b.Z);
        }


        /// <summary>
        ///     Dot product between a normal vector and a regular vector
        /// </summary>
        public static double operator *(NormalVector a, Vector b) {
            return (a._x * b.X) + (a._y * b.Y) + (a._z * b.Z);
        }


        /// <summary>
        ///     Multiplies each xyz component of a normal vector with a scalar and returns the result as a regular vector.
        /// </summary>
        public static Vector operator *(double a, NormalVector b) {
            return new Vector(b._x * a, b._y * a, b._z * a);
        }


        /// <summary>
        ///     Multiplies each xyz component of a normal vector with a scalar and returns the result as a regular vector.
        /// </summary>
        public static Vector operator *(NormalVector a, double b) {
            return new Vector(a._x * b, a._y * b, a._z * b);
        }


        /// <summary>
        ///     Divides each xyz component of a normal vector with a scalar and returns the result as a regular vector.
        /// </summary>
        public static Vector operator /(NormalVector a, double b) {
            return new Vector(a._x / b, a._y / b, a._z / b);
        }


        /// <summary>
        ///     Return a component based on index: x=0, y=1, z=2.
        /// </summary>
        public double this[int index] {
            // Components are indexed as x=0, y=1 and z=2. Any other index throws an
            // ArgumentException.
            get {
                switch(index) {
                    case 0: return this._x;
                    case 1: return this._y;
                    case 2: return this._z;
                    default: throw new ArgumentException("Index out of range");
                }
            }
            // Sets the component directly without normalizing again, so the vector may no longer
            // have unit length.
            set {
                switch(index) {
                    case 0: this._x = value; break;
                    case 1: this._y = value; break;
                    case 2: this._z = value; break;
                    default: throw new ArgumentException("Index out of range");
                }
            }
        }


        /// <summary>
        ///     Equality check by value.
        /// </summary>
        public bool Equals(NormalVector vector) {
            // Two references to the same instance are equal without comparing components.
            // Components are then compared with BfMath.Equals.
            if((object) this == (object) vector) {
                return true;
            }
            return vector != null && BfMath.Equals(this._x, vector._x) && BfMath.Equals(this._y, vector._y) && BfMath.Equals(this._z, vector._z);
        }


        /// <summary>
        ///     Equality check by value.
        /// </summary>
        public static bool operator ==(NormalVector leftParam, NormalVector rightParam) {
            // Casting to object avoids calling this operator again. Two nulls are equal, and null
            // is never equal to an instance.
            if((object) leftParam == null) {
                return (object) rightParam == null;
            }
            return leftParam.Equals(rightParam);
        }


        /// <summary>
        ///     Inequality check by value.
        /// </summary>
        public static bool operator !=(NormalVector leftParam, NormalVector rightParam) {
            return !(leftParam == rightParam);
        }


        #region class members

        /// <summary>
        ///     x component
        /// </summary>
        [JsonProperty]
        private double _x;

        /// <summary>
        ///     y component
        /// </summary>
        [JsonProperty]
        private double _y;

        /// <summary>
        ///     z component
        /// </summary>
        [JsonProperty]
        private double _z;

        #endregion
    }
}
