/*
 * Wraps the create-construction command so scripts can add a feature under a parent from a list of
 * inputs with a named behavior. OnGetCommandFromThis resolves the Behavior string to a behavior
 * object and maps Parent and Input to their first holders to build the command.
 * OnSetThisFromCommand maps an existing command back into these properties. HarvestResults waits
 * for changes, then wraps the first created cubby as NewFeature, and the two Actual outputs read
 * from it.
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
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
  [Category("Features")]
  [ExposeToScripting(null, Description = "Adds a feature.")]
  public class IN_AddFeature : ScriptingCommandWithFacade<CreateConstructionCommand>
  {
    /// <summary>
    /// Concrete ConstructionBehavior subclasses found in that class's assembly, filled once per
    /// process; only Helper reads it.
    /// </summary>
    private static readonly List<Type> _behaviors;

    static IN_AddFeature()
    {
      _behaviors = typeof(ConstructionBehavior).Assembly
         .GetTypes()
         .Where(type => typeof(ConstructionBehavior).IsAssignableFrom(type) && !type.IsAbstract)
         .ToList();
    }

    #region Input

    [Input("Parent path for the new feature (null puts it at the root). ")]
    public IN_Data Parent { get; set; }

    [Input("Inputs for the new feature. ")]
    public List<IN_Data> Input { get; set; }

    [ScriptableMethod("Add an object to the Input list.")]
    public void AddInput(IN_Data obj)
    {
      if (Input is null)
      {
        Input = new List<IN_Data>();
      }

      Input.Add(obj);
    }

    [Input("Specifies the feature behavior.")]
    public string Behavior { get; set; } = typeof(AutoFeatureBehavior).Name;

    #endregion

    #region Output

    protected override void HarvestResults()
    {
      // The wait comes before FirstNewCubbyCreated is read.
      WaitForChanges();
      NewFeature = _command.FirstNewCubbyCreated.GetToy().Wrap();
    }


    [Output("Created feature - set after Run().")]
    public IN_Data NewFeature { get; private set; }

    [Output("Created Actual Circle - set after Run().")]
    public IN_Circle NewActualCircle => (NewFeature as IN_Construction)?.Actual as IN_Circle;

    [Output("Created Actual Plane - set after Run().")]
    public IN_Plane NewActualPlane => (NewFeature as IN_Construction)?.Actual as IN_Plane;

    #endregion

    [AutoComplete]
    public static AutoCompleteItems Helper(string propertyName)
    {
      if (propertyName == nameof(IN_AddFeature.Behavior))
      {
        var item = new AutoCompleteItem(typeof(string));
        // Values are the bare type names sorted by name, and each description joins the
        // SplitTitleCase pieces of the name with spaces.
        item.AddRange(_behaviors.OrderBy(b => b.Name).Select(b => new ValueDetail { Value = b.Name, Description = string.Join(" ", b.Name.SplitTitleCase()) }));
        return new AutoCompleteItems { item };
      }
      // Every other property gets no suggestions.
      return null;
    }

    protected override void OnSetThisFromCommand(CreateConstructionCommand cmd)
    {
      if (cmd is null) return;

      // A null or root parent leaves Parent as it was, so a command at the root never sets a
      // Parent.
      if (cmd.ParentCubby is not null and not RootCubby)
        Parent = cmd.ParentCubby.GetToy().Wrap();

      Behavior = cmd.Behavior.GetType().Name;

      Input = cmd.InputCubbies?.Select((i) => i.GetToy().Wrap()).ToList();
    }

    protected override CreateConstructionCommand OnGetCommandFromThis()
    {
      // The name is resolved first with the general settings type, only to test for a geometry
      // behavior, which is then resolved again with the geometry settings type.
      if (IN_CreateConstructionBehavior<IConstructionBehaviorSettingsViewModel>.GetBehavior(Behavior) is GeometryBehavior)
      {
        ConstructionBehavior geomBehavior = IN_CreateConstructionBehavior<IGeometryBehaviorSettingsViewModel>.GetBehavior(Behavior);

        if (geomBehavior is null)
        {
          IN_UserScripts.Data.Base.ScriptableObject.ScriptLogger.Log($"Unable to find a matching behavior for {Behavior}");
          return null;
        }

        var parentToy = Parent?.Object.GetToy();

        return new CreateConstructionCommand(
          IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade,
          geomBehavior,
          true,
          parentToy?.GetFirstHolderOfMe(),
          Input?.Select((i) => ((IExposeToy)i.Object).GetToy().GetFirstHolderOfMe()).ToList(),
          true,
          null,
          true,
          true
        );
      }
      else
      {
        // The non-geometry path repeats the lookup from the condition and uses its result
        // directly.
        var behavior = IN_CreateConstructionBehavior<IConstructionBehaviorSettingsViewModel>.GetBehavior(Behavior);

        if (behavior is null)
        {
          IN_UserScripts.Data.Base.ScriptableObject.ScriptLogger.Log($"Unable to find a matching behavior for {Behavior}");
          return null;
        }

        var parentToy = Parent?.Object.GetToy();

        return new CreateConstructionCommand(
          IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade,
          behavior,
          true,
          parentToy?.GetFirstHolderOfMe(),
          Input?.Select((i) => ((IExposeToy)i.Object).GetToy().GetFirstHolderOfMe()).ToList(),
          true,
          null,
          true,
          true
        );
      }
    }
  }
}
