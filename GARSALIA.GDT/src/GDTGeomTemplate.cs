namespace GARSALIA.GDT
{
    using GARSALIA.Core;
    using GARSALIA.Geometry;

    /// <summary>
    /// Geometry object wrapping another geometry as a template; the copy constructor copies that
    /// template, and both scaling overrides return without changing anything, template included.
    /// </summary>
    public class GDTGeomTemplate : GeometryBase
    {        
        public GeometryBase TemplateGeom { get; set; }

        public GDTGeomTemplate()
        {            
        }

        public GDTGeomTemplate(GDTGeomTemplate rhs)
        {            
            TemplateGeom = rhs.TemplateGeom?.MakeCopy();
            
        }

        public override void ScaleLength(double s)
        {
            return;
        }

        public override void ScaleAngle(double s)
        {
            return;
        }
    }
}
