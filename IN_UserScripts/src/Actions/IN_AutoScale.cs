/*
 * Builds a graphics-fit command from the objects to auto-scale, and maps a command's fit list back
 * into Items.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Graphics;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
  [ExposeToScripting(null, Description = "Auto Scale Graphics.")]
  public class IN_AutoScale : ScriptingCommandWithFacade<GraphicsFitCommand>
  {
    #region Input

    [Input("Objects for Auto Scaling.")]
    public List<IN_Data> Items { get; set; }

    protected override void OnSetThisFromCommand(GraphicsFitCommand cmd)
    {
      if (cmd is null) return;

      // A null fit list leaves Items null.
      Items = cmd.ToyVmsToFit?.Select((c) => c.Wrap()).ToList() ?? null;
    }

    protected override GraphicsFitCommand OnGetCommandFromThis()
    {
      // Each item's wrapped Object is passed as is, so a null Items list gives a null fit list.
      var toyVmsToFit = Items?.Select((p) => p.Object).ToList();
      var cmd = new GraphicsFitCommand(IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade)
      {
        ToyVmsToFit = toyVmsToFit
      };
      return cmd;
    }
    #endregion
  }
}
