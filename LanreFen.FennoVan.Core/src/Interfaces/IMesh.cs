using LanreFen.FennoVan.Core.Math;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Interfaces
{
    /// <summary>
    /// Defines a mesh, tridimensional representation of a 3D object with defined vertices and indices.
    /// </summary>
    public interface IMesh
    {
        /// <summary>
        /// The vertices of the mesh.
        /// </summary>
        List<Point> Points { get; set; }

        /// <summary>
        /// The mesh's face indices.
        /// </summary>
        List<int> FaceIndices { get; set; }
    }
}
