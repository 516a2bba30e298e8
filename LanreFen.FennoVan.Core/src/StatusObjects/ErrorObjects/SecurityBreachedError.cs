/*
 * Simulation-category error keyed by the security device id, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;


namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class SecurityBreachedError : Error
    {
        public SecurityBreachedError(BfKey securityDeviceId) : base(securityDeviceId, Category.Simulation) { }
    }
}
