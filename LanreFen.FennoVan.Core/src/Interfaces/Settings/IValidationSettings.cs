/*
 * Validation settings holding one switch that enables validation.
 */
namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    public interface IValidationSettings : IBaseSettings
    {
        bool EnableValidation { get; set; }
    }
}
