/*
 * Declares an empty class implementing IMMF_ExtendedSurfacePointStatic, with no members of its
 * own.
 */
namespace ZalviRio.Feature {
public class MMF_ExtendedSurfacePointStatic : IMMF_ExtendedSurfacePointStatic {
}
}
