/*
 * Serializable settings for MeshMaker: which mesh method Compute runs, the options for each
 * method, and whether a vertex cloud is kept. The grid and general option classes run SetDefaults
 * from their parameterless constructors and, through OnDeserializing, before stored fields are
 * applied, so values missing from stored data keep their defaults. Their copy constructors skip
 * SetDefaults because Set assigns every field.
 */
using System;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class MeshMakerSettings
    {
        public enum MeshMethod
        {
            Grid = 0,
            General = 1
        }

        /// <summary>
        /// Compute fails for any value other than Grid or General.
        /// </summary>
        public MeshMethod DesiredMeshMethod = MeshMethod.General;

        public MeshMakerGridSettings GridSettings = new MeshMakerGridSettings ();

        public MeshMakerGeneralSettings GeneralSettings = new MeshMakerGeneralSettings ();

        /// <summary>
        /// Read by MeshMaker.OnCreateOptionsChanged; it defaults to false, so no vertex cloud is
        /// kept unless it is set.
        /// </summary>
        public bool MakeVertexCloud;
    }

    [Serializable]
    public class MeshMakerGridSettings
    {
        /// <summary>
        /// When true, MakeGridMesh replaces GridSize with the result of GetAutoGridSize before each
        /// grid run, so GridSize then holds the last computed size.
        /// </summary>
        public bool AutoGridSize ;

        public double GridSize ;

        public bool SmoothStripes ;

        public bool Finalize = false;

        public MeshMakerGridSettings()
            : base ()
        {
            SetDefaults ();
        }

        public MeshMakerGridSettings(MeshMakerGridSettings src)
        {
            Set (src);
        }

        [OnDeserializing]
        public void SetDefaults(StreamingContext c = default(StreamingContext))
        {
            AutoGridSize = true;
            GridSize = 0.02; // - 20 mm resolution, recommended for ref scans.
            SmoothStripes = true;
            Finalize = false;
        }

        public void Set(MeshMakerGridSettings src)
        {
            AutoGridSize = src.AutoGridSize;
            GridSize = src.GridSize;
            SmoothStripes = src.SmoothStripes;
            Finalize = src.Finalize;
        }
    }

    [Serializable]
    public class MeshMakerGeneralSettings
    {
        public double MaxTriangleSize;

        public double SmallestHoleDiameter;

        public bool Finalize;

        public MeshMakerGeneralSettings()
            : base ()
        {
            SetDefaults ();
        }

        public MeshMakerGeneralSettings(MeshMakerGeneralSettings src)
        {
            Set (src);
        }

        public void Set(MeshMakerGeneralSettings src)
        {
            MaxTriangleSize = src.MaxTriangleSize;
            SmallestHoleDiameter = src.SmallestHoleDiameter;
            Finalize = src.Finalize;
        }

        [OnDeserializing]
        public void SetDefaults(StreamingContext c = default(StreamingContext))
        {
            MaxTriangleSize = 0.05;           // 50 mm
            SmallestHoleDiameter = 0.25;      // 250 mm, holes closed that are smaller than this
            Finalize = false;
        }
    }
}
