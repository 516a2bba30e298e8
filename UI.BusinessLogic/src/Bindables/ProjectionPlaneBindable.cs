/*
 * Presents the projection plane shared by a set of constructions for binding: the plane toy
 * itself, its name, a tooltip, an icon resource key, visibility, a delete command and a toggle
 * button that starts a prompt workflow to choose a plane. Every value is derived from Toys when it
 * is read, and ProcessorRefresh raises change notifications for those derived properties and
 * re-queries the delete command. Changes to the plane go through SetProjectionPlaneCommand, where
 * a null plane removes it from the given constructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Constructions;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Prism.Commands;
using Strings = UI.Localization.Strings;
namespace UI.BusinessLogic.Bindables
{
    public class ProjectionPlaneBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private PromptToggleButtonValue selectProjectionPlane;
        private DelegateCommand deleteProjectionPlane;
        public List<Construction> Toys
        {
            get;
        }

        public ProjectionPlaneBindable(IFacade facade, IEnumerable<Construction> toys)
        {
            this._facade = facade;
            // ToList takes a snapshot, so later changes to the passed sequence are not seen here.
            this.Toys = toys.ToList();
        }

        public bool IsVisible => this.Toys.Define(t => t.GetActualBehavior() is ISingleInputPlanable, false);

        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, "CapsuleToggleLabelLeft", Mapping.CompositeGroup.None, false, Order = 50)]
        public PromptToggleButtonValue SelectProjectionPlane
        {
            get
            {
                if (this.selectProjectionPlane == null)
                {
                    // Created once; its text is a delegate over
                    // ProjectionPlaneNameForPropertiesPanel, so the label follows later changes.
                    // The button is enabled only when none of the toys whose behavior evaluates to
                    // the Nominal method uses the nominal circle for a single-point circle
                    // projection plane; with no such toys, All returns true and the button is
                    // enabled.
                    this.selectProjectionPlane = new PromptToggleButtonValue(() => this._facade.PromptingManager, () => Strings.ProjectionPlane, () => this.ProjectionPlaneNameForPropertiesPanel.BindableText, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
                    {
                        Workflow = () => this.GetProjectionPlanePrompt(),
                        VisibilityCheck = () => this.IsVisible,
                        EnabledCheck = () => this.Toys.Select(t => t.Behavior).Where(t => t.EvaluatesToMethod(GARSALIA.Data.Metrology.ConstructionMethod.Nominal)).Select(t => t.Settings).Cast<CircleBehaviorSettings>().ToList().All(stg => !stg.UseNominalCircleForSinglePointCircleProjectionPlane),
                        Data = () => this.Toys
                    };
                }
                return this.selectProjectionPlane;
            }
        }

        public ITextValue ProjectionPlaneName
        {
            get
            {
                // The null-conditional yields null when the facade returns no view model, which
                // callers below treat as having no plane.
                return this._facade.ViewModelForToy(this.ProjectionPlane)?.Name;
            }
        }

        public ITextValue ProjectionPlaneNameForPropertiesPanel
        {
            get
            {
                // With several toys selected, no common plane returned but at least one toy having
                // a single-input plane, the multiple-values watermark is shown. Otherwise the
                // plane's name is shown, or a none text when there is no name.
                if (this.Toys.Count > 1 && this.ProjectionPlane == null && Enumerable.Any<Construction>(this.Toys, t => t.GetSingleInputPlane() != null))
                    return new TextValue(() => this._facade, () => Strings.Pick, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => DisplayProperty.MultipleWatermark
                    };
                else
                    return this.ProjectionPlaneName ?? new TextValue(() => this._facade, () => Strings.Pick, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => Strings._none_
                    };
            }
        }

        public string Label
        {
            get
            {
                return Strings.Project_To;
            }
        }

        public string TooltipForMeasurementPanel
        {
            get
            {
                // A null name gives the assign prompt; otherwise the current name is formatted
                // into the change prompt.
                if (this.ProjectionPlaneName == null)
                    return Strings.Click_to_assign_a_projection_plane_;
                return string.Format(Strings.Projection_Plane___0___Click_to_change_, this.ProjectionPlaneName.BindableText);
            }
        }

        public Toy ProjectionPlane
        {
            get
            {
                return this.Toys.Define(t => t.GetSingleInputPlane()?.toy, false);
            }
        }

        public string ProjectionPlaneResource
        {
            get
            {
                // Only these two resource keys are returned, chosen by whether a plane is
                // currently found.
                if (this.ProjectionPlane == null)
                    return "NoProjectionPlaneIcon";
                return "ProjectionPlaneIcon";
            }
        }

        public ICommand DeleteProjectionPlane
        {
            get
            {
                // Built on first read; it can execute only while a plane exists, and
                // ProcessorRefresh re-queries that condition.
                return deleteProjectionPlane ?? (deleteProjectionPlane = new DelegateCommand(RemoveProjectionPlane, () => ProjectionPlane != null));
            }
        }

        private void RemoveProjectionPlane()
        {
            // Passing null as the plane clears it on every toy in the list.
            new SetProjectionPlaneCommand(this._facade, null, this.Toys).Run();
        }

        private PromptWorkflow GetProjectionPlanePrompt()
        {
            // Captured before the workflow starts; the remove step gets a check that stays true
            // while the plane still equals this starting value, and a command that clears the
            // plane on the toggle's data.
            Toy planeAtStart = this.ProjectionPlane;
            List<IPromptStep> list = new List<IPromptStep>()
      {
        new SelectProjectionPlaneStep(() => this.SelectProjectionPlane.Data().OfType<Construction>().ToList<Construction>()),
        new RemoveProjectionPlaneStep(() => this.ProjectionPlane == planeAtStart, () => new SetProjectionPlaneCommand(this._facade, null, this.SelectProjectionPlane.Data().OfType<Construction>().ToList<Construction>()))
      };
            return new PromptWorkflow(this._facade, list, () => Strings.Set_Projection_Plane);
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // These names are passed as strings, so they must match the property names exactly or
            // bindings will not update.
            this.RaisePropertyChanged("ProjectionPlane");
            this.RaisePropertyChanged("TooltipForMeasurementPanel");
            this.RaisePropertyChanged("ProjectionPlaneName");
            this.RaisePropertyChanged("ProjectionPlaneNameForPropertiesPanel");
            this.RaisePropertyChanged("IsVisible");
            this.RaisePropertyChanged("ProjectionPlaneResource");
            // Null-conditional because the command exists only after DeleteProjectionPlane has
            // been read.
            this.deleteProjectionPlane?.RaiseCanExecuteChangedOnUi();
        }
    }
}
