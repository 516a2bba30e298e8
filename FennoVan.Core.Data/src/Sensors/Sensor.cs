/*
 * A Machine subtype, used as the base for tracker and white-light sensors.
 */
using System;
using FennoVan.Core.Data.Machines;

namespace FennoVan.Core.Data.Sensors;

[Serializable]
public class Sensor : Machine
{
}
