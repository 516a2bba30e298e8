/*
 * Random generator contract covering integers, doubles, Gaussian and geometric draws, arrays,
 * points, vectors, normals and list shuffling.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IRandom
    {
        int GetInt();
        int GetInt(int max);
        int GetInt(int min, int max);

        /// <summary>
        /// Asks for n distinct integers between min and max.
        /// </summary>
        int[] GetUniqueInts(int min, int max, int n);

        double GetBipolar();

        double GetDouble();
        double GetDouble(double min, double max);

        double[] GetDoubles(double min, double max, int n);
        /// <summary>
        /// The defaults give a standard normal draw with mean 0 and sigma 1.
        /// </summary>
        double GetGaussian(double mu = 0, double sigma = 1);

        int GetGeometric(double probabilityOfSuccess);

        int GetTruncatedGeometric(double probabilityOfSuccess, int min, int max);

        double[] GetArray(double[] min, double[] max);

        double[] GetNormalArray(double[] mean, Matrix standardDeviation);

        Point GetPoint(double min, double max);
        /// <summary>
        /// The point overloads take a min-max range, a center and radius, or per-axis dimensions.
        /// </summary>
        Point GetPoint(Point center, double radius);
        Point GetPoint(double dimenX, double dimenY, double dimenZ);

        Vector GetVector(double min, double max);
        Vector GetVector(double dimenX, double dimenY, double dimenZ);

        NormalVector GetNormal();

        Point[] GetPoints(double min, double max, int n);
        Point[] GetPoints(double dimenX, double dimenY, double dimenZ, int n);
        Point[] GetPoints(Point center, double radius, int n);
        /// <summary>
        /// Returns nothing, so any reordering happens to the list passed in.
        /// </summary>
        void Shuffle<T>(List<T> list);
    }
}
