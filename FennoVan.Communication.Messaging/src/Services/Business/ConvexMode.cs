/*
 * Three convex modes; Normal is zero, so it is the default.
 */
namespace FennoVan.Communication.Messaging.Services.Business
{
    public enum ConvexMode
    {
        Normal,
        Partitioned,
        Reduced
    }
}
