/*
 * Simulation warning listing joints whose limits disagree, each entry holding the joint key and
 * the maximum and minimum limits. Both types mark their constructors with JsonConstructor, so
 * Json.NET builds them through these parameters. LimitMissmatches has only a getter, so
 * deserialization fills it through the constructor. The list is stored by reference, not copied.
 */
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class JointLimitMissmatch
  {
    [JsonConstructor]
    public JointLimitMissmatch(BfKey jointId, double realMaxLimit, double realMinLimit)
    {
      JointId = jointId;
      RealMaxLimit = realMaxLimit;
      RealMinLimit = realMinLimit;
    }
    public BfKey JointId { get; set; }
    public double RealMaxLimit { get; set; }
    public double RealMinLimit { get; set; }
  }

  [Serializable]
  public class JointLimitMissmatchWarning : Warning
  {
    [JsonConstructor]
    public JointLimitMissmatchWarning(List<JointLimitMissmatch> limitMissmatches, Category category = Category.Simulation)
      : base(null, category)
    {
      LimitMissmatches = limitMissmatches;
    }

    [JsonProperty]
    public List<JointLimitMissmatch> LimitMissmatches { get; }

  }
}
