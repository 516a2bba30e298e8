/*
 * Simulation warnings keyed by a machine. The model-invalid warning overrides PopMessage to return
 * true; the no-flange warning keeps the base false.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.WarningObjects
{
  [Serializable]
  public class ModelInvalidWarning : Warning
  {
    public ModelInvalidWarning(BfKey machine) : base(machine, Category.Simulation)
    {
    }
    public override bool PopMessage { get { return true; } }
  }

  [Serializable]
  public class NoFlangeWarning : Warning
  {
    public NoFlangeWarning(BfKey machine) : base(machine, Category.Simulation)
    {
    }
  }

}
