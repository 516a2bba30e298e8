/*
 * Exposes moving tree items to scripts. Input holds the data locations to move and NewParent the
 * destination. OnGetCommandFromThis turns them into cubbies and a toy for a MoveCommand, and
 * OnSetThisFromCommand rebuilds both from an existing command. Helper offers every distinct cubby
 * path, sorted, as autocomplete for both properties.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.Scripting;
using UI.Localization;

namespace IN_UserScripts.Actions
{
  /// <summary>
  /// Move object
  /// </summary>
  [Category("Features")]
  [ExposeToScripting(Description = "Moves an object from one location in the tree to another.")]
  public class IN_Move : ScriptingCommandWithFacade<MoveCommand>
  {
    [InputAttribute("Data location objects to move.")]
    public List<IN_DataLocation> Input { get; set; }

    [InputAttribute("Specifies the new parent for the moved items in the tree.")]
    public IN_Data NewParent { get; set; }

    [ScriptableMethodAttribute("Add a data location object to the Input list.")]
    public void AddInput(IN_DataLocation obj)
    {
      // The list is created on first use, so scripts can call AddInput repeatedly without setting
      // Input first.
      if (Input == null)
        Input = new List<IN_DataLocation>();

      Input.Add(obj);
    }

    [AutoComplete]
    public static AutoCompleteItems Helper(string propertyName)
    {
      if (propertyName == "Input" || propertyName == "NewParent")
      {
        // Distinct runs before sorting, so each path appears once in the list.
        var options = GetAllCubbyPaths().Distinct().OrderBy(c => c);

        AutoCompleteItem list = new AutoCompleteItem(typeof(string));
        list.AddRange(options.Select(c => new ValueDetail() { Value = c }));

        // if we have no paths we need to display no paths to select
        if (list.Count == 0)
          list.Add(new ValueDetail() { Value = "", Description = Strings.No_parent });

        return new AutoCompleteItems { list };
      }

      return null;
    }

    protected override MoveCommand OnGetCommandFromThis()
    {
      // A null Input yields no command, while an empty list still builds one with no cubbies.
      if (Input == null)
        return null;

      MoveCommand cmd = null;
      var cubbies = Input.Select(o => o.Object.Cubby).ToList();
      cmd = new MoveCommand(Facade, cubbies, NewParent.Object.GetToy());

      return cmd;
    }

    protected override void OnSetThisFromCommand(MoveCommand cmd)
    {
      if (cmd == null)
        return;

      // Input becomes null when the command has no items list.
      Input = cmd.ToMoveOrCopy?.Select(c => c.Wrap()).ToList();
      NewParent = cmd.NewParent?.Wrap();
    }
  }
}
