using System;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// A vector of any length, used with Matrix and the solvers.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class GenericVector
    {
        [JsonProperty]
        private double[] _data;

        public GenericVector() : this(0) { }

        public GenericVector(int count)
        {
            _data = new double[count];
        }

        public GenericVector(params double[] values)
        {
            _data = (double[])values.Clone();
        }

        public GenericVector(Vector4D v) : this(v.X, v.Y, v.Z, v.W) { }

        public int Count => _data.Length;

        public double this[int index]
        {
            get => _data[index];
            set => _data[index] = value;
        }

        public double[] ToArray() => (double[])_data.Clone();

        public GenericVector Clone() => new GenericVector(_data);
    }

    /// <summary>A 4 component vector, e.g. a plane (a, b, c, d) with ax + by + cz + d = 0.</summary>
    [Serializable]
    public class Vector4D
    {
        public Vector4D() { }

        public Vector4D(double x, double y, double z, double w)
        {
            X = x; Y = y; Z = z; W = w;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }
    }
}

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>A 2D vector, e.g. a screen location.</summary>
    [Serializable]
    public class Vector2D
    {
        public Vector2D() { }

        public Vector2D(double x, double y)
        {
            X = x; Y = y;
        }

        public static Vector2D Zero => new Vector2D(0, 0);

        public double X { get; set; }
        public double Y { get; set; }
    }
}
