/*
 * Carries the Cubby that was newly made the mesh destination.
 */
namespace GARSALIA.Backplane;

public class InstPakMadeNewMeshDestination : InstPak
{
    public GARSALIA.Data.Framework.Cubby newDestination;
}
