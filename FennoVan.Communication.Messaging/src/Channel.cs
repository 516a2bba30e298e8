/*
 * Two channel kinds; Data is zero, so it is the default.
 */
namespace FennoVan.Communication.Messaging 
{
    public enum Channel
    {
        Data,
        Service
    }
}
