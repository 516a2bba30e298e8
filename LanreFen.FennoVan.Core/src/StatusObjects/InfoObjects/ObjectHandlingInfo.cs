/*
 * Modelling info recording an object's key, Type, name and Action. Only the key takes part in
 * equality, together with the info's own runtime type.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.InfoObjects
{
  [Serializable]
  public class ObjectHandlingInfo : Info
  {
    public ObjectHandlingInfo(BfKey id, Type type, string name, Action action)
      : base(id, Category.Modelling)
    {
      Type = type;
      Name = name;
      this.Action = action;
    }

    public Type Type { get; }
    public string Name { get; }
    public Action Action { get; }
  }
}
