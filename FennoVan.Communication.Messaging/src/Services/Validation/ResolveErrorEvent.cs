/*
 * A validation event carrying one ValidationInfo. The property is getter-only, so Newtonsoft.Json
 * fills it through the annotated constructor.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Services.Validation;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Validation
{
[System.Serializable]
public class ResolveErrorEvent
    : ValidationEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public ResolveErrorEvent (ValidationInfo info)
    {
        Info = info;
    }

    [Newtonsoft.Json.JsonProperty]
        public ValidationInfo Info { get; }

    }
}
