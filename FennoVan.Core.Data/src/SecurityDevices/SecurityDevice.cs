/*
 * Holds stored safety device data: each device keeps the keys of the machines it guards and a
 * state, and its subtypes add their own size defaults.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.SecurityDevices
{
  public enum SecurityDeviceState
  {
    Inactive,
    Active,
    Breached
  }

  /// <summary>
  /// A safety device guarding the machines listed (by key) in SecuredMachines.
  /// </summary>
  [Serializable]
  public class SecurityDevice : PhysicalItem
  {
    public List<BfKey> SecuredMachines { get; set; } = new List<BfKey>();
    /// <summary>
    /// Starts as Inactive, the enum's zero value, until a state is set.
    /// </summary>
    public SecurityDeviceState State { get; set; }
  }

  [Serializable]
  public class ExclusionZone : SecurityDevice
  {
    public double Width { get; set; } = 500;
    public double Height { get; set; } = 500;
    public double Length { get; set; } = 500;
  }

  [Serializable]
  public class LaserBarrier : SecurityDevice
  {
    public double Height { get; set; } = 1000;
    public double Length { get; set; } = 4000;
  }

  /// <summary>
  /// Adds no members, so it differs from SecurityDevice only by its type.
  /// </summary>
  [Serializable]
  public class LaserRadar : SecurityDevice
  {
  }
}
