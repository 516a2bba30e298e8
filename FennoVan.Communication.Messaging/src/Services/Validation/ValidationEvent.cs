/*
 * The shared base for the validation events; it adds nothing to ServiceEvent.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.Validation
{
[System.Serializable]
public class ValidationEvent
    : ServiceEvent
{
    }
}
