/*
 * Builds an add-report-item command from a section, the items to report and an insert index.
 * OnSetThisFromCommand does the reverse mapping.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
  [ExposeToScripting(null, Description = "Add an item to the report.")]
  public class IN_AddReportItem : ScriptingCommandWithFacade<AddReportItemCommand>
  {
    #region Input

    [Input("Report section to put data into.")]
    public IN_Data ReportSection { get; set; }

    [Input("Index to begin inserting data.")]
    public int Index { get; set; } = -1;

    [Input("Items to report.")]
    public List<IN_Data> Items { get; set; }

    protected override AddReportItemCommand OnGetCommandFromThis()
    {
      AddReportItemCommand cmd = new AddReportItemCommand(
        IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade,
        ReportSection?.Object.GetToy() as ReportSectionToy,
        Items?.Select((i) => i.Object.GetToy()),
        Index
      );
      return cmd;
    }

    protected override void OnSetThisFromCommand(AddReportItemCommand cmd)
    {
      if (cmd is null) return;

      // The cast to Toy gives access to Wrap.
      ReportSection = (cmd.ReportSectionToy as Toy)?.Wrap();
      Items = cmd.ToysToWrap?.Select((t) => t.Wrap()).ToList() ?? null;
      Index = cmd.Index;
    }


    #endregion
  }
}
