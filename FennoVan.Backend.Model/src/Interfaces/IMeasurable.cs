/*
 * Exposes an Inputs collection; BestFitAlignment implements it.
 */
using FennoVan.Backend.Model.Collections;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IMeasurable
    {
        ObservableInputsCollection Inputs { get; }
    }
}
