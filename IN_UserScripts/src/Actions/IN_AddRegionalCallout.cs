/*
 * Builds a regional-callout command from owner objects and target vectors, and maps an existing
 * command back to them. Both directions keep null lists null.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
  [ExposeToScripting(null, Description = "Adds a regional callout for the given vector(s).")]
  public class IN_AddRegionalCallout : ScriptingCommandWithFacade<AddRegionalCalloutCommand>
  {
    #region Input

    [Input("Callout owner(s).")]
    public List<IN_Data> Parents { get; set; }

    [Input("Vectors for target points.")]
    public List<IN_NVector> TargetPoints { get; set; }

    protected override AddRegionalCalloutCommand OnGetCommandFromThis()
    {
      return new AddRegionalCalloutCommand(
        IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade,
        Parents?.Select(d => (MetrologyBuildingToy)((IExposeToy)d.Object).GetToy()).ToList(),
        TargetPoints?.Select(t => t.GetNVector()).ToList()
      );
    }

    protected override void OnSetThisFromCommand(AddRegionalCalloutCommand cmd)
    {
      if (cmd is null) return;

      Parents = cmd.Parents?.Select((t) => t.Wrap()).ToList();
      // Each point is rebuilt from its x, y and z components, so the vectors round-trip through
      // GetNVector.
      TargetPoints = cmd.TargetPoints?.Select((p) => new IN_NVector(p.x, p.y, p.z)).ToList();
    }
    #endregion
  }
}
