/*
 * Three traffic light identifiers; Validation is zero, so it is the default.
 */
namespace FennoVan.Communication.Messaging.Services
{
    public enum TrafficLightIdentifier
    {
        Validation,
        Collision,
        Metrology
    }
}
