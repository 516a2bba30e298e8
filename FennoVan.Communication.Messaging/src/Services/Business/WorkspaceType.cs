/*
 * Marked serializable; Sphere is zero, so it is the default workspace type.
 */
namespace FennoVan.Communication.Messaging.Services.Business
{
    [System.Serializable]
    public enum WorkspaceType
    {
        Sphere,
        Box
    }
}
