/*
 * Empty marker interfaces, one for each feature wrapper class, naming that class's static side;
 * none declares a member, so an implementer has nothing to provide.
 */
namespace ZalviRio.Feature
{
    // Static-side contracts of the feature wrappers; these kernel classes offer no static services.
    public interface IMFCircleStatic
    {
    }

    public interface IMFConeStatic
    {
    }

    public interface IMFCylinderStatic
    {
    }

    public interface IMFLineStatic
    {
    }

    public interface IMFRegularPolygonStatic
    {
    }

    public interface IMFRoundSlotStatic
    {
    }

    public interface IMFSphereStatic
    {
    }

    public interface IMFSquareSlotStatic
    {
    }

    public interface IMFSurfacePointStatic
    {
    }

    /// <summary>
    /// The IMMF_ contracts are the same empty markers for the MMF_ wrapper classes, which are
    /// separate from the MF ones.
    /// </summary>
    public interface IMMF_CircleStatic
    {
    }

    public interface IMMF_ConeStatic
    {
    }

    public interface IMMF_CylinderStatic
    {
    }

    public interface IMMF_ExtendedSurfacePointStatic
    {
    }

    public interface IMMF_RegularPolygonStatic
    {
    }

    public interface IMMF_RoundSlotStatic
    {
    }

}
