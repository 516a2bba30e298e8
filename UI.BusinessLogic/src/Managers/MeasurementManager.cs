/*
 * Holds the measurement state shown in the UI: the name offered for the next feature, and the
 * projection settings. NextFeatureNameDisplay wraps NextFeatureName in an editable text value. Its
 * validator checks name syntax first and then uniqueness among the building root's direct child
 * toys, and accepted user edits become a SetNextFeatureNameCommand. GetNextUniqueFeatureName hands
 * out a free name, moves NextFeatureName on to the following free name, and asks the facade to
 * refresh the display. ProjectionSettings is created on first read, and SetProjectionSettings
 * writes the mode and plane into it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.WorkSpace;
using System.Linq;
using System.Windows;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Managers
{
    public class MeasurementManager : GarsaliaLightVmBase, IMeasurementManager, IHaveProjectionSettings
    {
        protected IProjectionSettings _projectionSettings;
        protected readonly IFacade _facade;
        protected bool _nextFeatureNameControlIsEnabled = false;
        /// <summary>
        /// Starts as the metrology Feature string followed by "1"; GetNextUniqueFeatureName and
        /// SetNextFeatureNameCommand change it later.
        /// </summary>
        public string NextFeatureName { get; set; } = GARSALIA.Data.Metrology.Strings.Feature + "1";
        protected ITextValue _nextFeatureNameDisplay;

        public MeasurementManager(IFacade facade)
        {
            _facade = facade;
        }

        /// <summary>
        /// Created on first read, so every later caller gets the same instance unless a subclass
        /// has already assigned _projectionSettings.
        /// </summary>
        public IProjectionSettings ProjectionSettings => _projectionSettings ?? (_projectionSettings = new ProjectionSettings());

        public bool NextFeatureNameControlIsEnabled
        {
            get => _nextFeatureNameControlIsEnabled;
            set
            {
                // Returning early on an unchanged value keeps PropertyChanged from firing on no-op
                // writes.
                if (value == _nextFeatureNameControlIsEnabled) { return; }
                _nextFeatureNameControlIsEnabled = value;
                RaisePropertyChanged("NextFeatureNameControlIsEnabled");
            }
        }

        public virtual bool HasStickyFeatures => false;

        public virtual ITextValue NextFeatureNameDisplay
        {
            get
            {
                // Built once and cached. ValidChange returns null to accept a name and an error
                // message to reject it; name syntax is checked before uniqueness. OnUserChanged
                // reads BuildingValue through the cached field, which is assigned by the time a
                // user can edit.
                return _nextFeatureNameDisplay ??
                       (_nextFeatureNameDisplay =
                           new TextValue(
                               () => _facade,
                               () => Strings.Next_Feature_Name,
                               DisplayPropertyTooltip.None,
                               false)
                           {
                               DataSource = () => NextFeatureName,
                               ValidChange =
                                   proposedName =>
                                   {
                                       // A non-null result is the syntax error text and is shown
                                       // as it is.
                                       string validError = RenameToyUserAction.IsValidName(proposedName);
                                       if (validError != null)
                                           return validError;

                                       if (IsFeatureNameUnique(proposedName)) return null;

                                       return string.Format(Strings.The_name___0___is_already_in_use_, proposedName);
                                   },
                               OnUserChanged =
                                   () => new SetNextFeatureNameCommand(_facade, null, _nextFeatureNameDisplay.BuildingValue)
                           });
            }
        }



        /// <summary>
        /// Only the building root's direct children are compared, ignoring case, so "pin1" clashes
        /// with an existing "Pin1". A root with no children makes every name unique.
        /// </summary>
        private bool IsFeatureNameUnique(string proposedName)
        {
            return _facade.Building.Root.Data.GetDirectChildToys().All(siblingToy =>
                string.Compare(siblingToy.Name, proposedName, System.StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Works in two phases: first move NextFeatureName forward until it is free, then return it
        /// and move on to the next free name. For example, with children Pin1 and Pin2 and
        /// NextFeatureName "Pin1", the first loop reaches "Pin3", which is returned, and
        /// NextFeatureName ends as "Pin4".
        /// </summary>
        public string GetNextUniqueFeatureName()
        {
            // Skip any name that is alraedy used
            while (!IsFeatureNameUnique(NextFeatureName))
            {
                // IncrementName only changes names that follow the standard pattern, so a name it
                // cannot increment is given a trailing "1" to start that pattern.
                NextFeatureName = NextFeatureName.IncrementOrStartNumbering();  //Will auto-increment if "standard" e.g. "Pin1"
            }

            // The free name is captured before NextFeatureName is advanced past it.
            string next = NextFeatureName;
            // The returned name is not a child toy yet, so without this step the next call would
            // return the same name again.
            NextFeatureName = NextFeatureName.IncrementName();

            // Skip any name that is alraedy used
            while (!IsFeatureNameUnique(NextFeatureName))
            {
                NextFeatureName = NextFeatureName.IncrementName();
            }

            // Refreshes the bound display so it shows the advanced name.
            _facade.RequestRefresh(NextFeatureNameDisplay);

            return next;
        }




        /// <summary>
        /// The mode is always stored. Auto and Cloud clear the plane. Plane mode, and Off without a
        /// clip cloud, store projectionPlane as given, including null.
        /// </summary>
        public virtual void SetProjectionSettings(ProjectionMode mode, PlaneToy projectionPlane)
        {
            ProjectionSettings.SelectedProjectionMode = mode;

            // Off with a plane whose GetCloudWeClip is non-null returns here and keeps whatever
            // plane was already set.
            if (mode == ProjectionMode.Off && projectionPlane?.GetCloudWeClip() != null)
                return;
            ProjectionSettings.ProjectionPlane = mode == ProjectionMode.Auto || mode == ProjectionMode.Cloud ? null : projectionPlane;
        }
    }
}
