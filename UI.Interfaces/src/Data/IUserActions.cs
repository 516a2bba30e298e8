using System;

using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// Represents an object that exposes a set of useractions
    /// </summary>
    public interface IUserActions : IDisposable
    {
        /// <summary>
        /// Useraction to copy the selected items to the cloud clipboard and remove from the tree
        /// </summary>
        IMenuUserAction CutToClipboardUserAction { get; }

        /// <summary>
        /// Useraction to copy the selected items to the cloud clipboard
        /// </summary>
        IMenuUserAction CopyToClipboardUserAction { get; }

        /// <summary>
        /// Useraction to copy the cloud clipboard to the selected item
        /// </summary>
        IMenuUserAction PasteFromClipboardUserAction { get; }

        /// <summary>
        /// Clear the cloud clipboard
        /// </summary>
        IMenuUserAction ClearClipboardUserAction { get; }

        /// <summary>
        /// Useraction to select all items in the tree
        /// </summary> 
        IMenuUserAction SelectAllUserAction { get; }

        /// <summary>
        /// Useraction to deselect all items in the tree
        /// </summary>
        IMenuUserAction DeselectAllUserAction { get; }

        /// <summary>
        /// Useraction to delete the selected object
        /// </summary>
        IMenuUserAction DeleteSelectedObjectsUserAction { get; }

        /// <summary>
        /// Useraction to delete selected points from selected clouds
        /// </summary>
        IMenuUserAction DeleteCloudPointsUserAction { get; }

        /// <summary>
        /// Useraction to group the selected items.
        /// </summary>
        IMenuUserAction GroupUserAction { get; }

        /// <summary>
        /// Useraction to ungruop the selected items.
        /// </summary>
        IMenuUserAction UngroupUserAction { get; }

        /// <summary>
        /// Useraction to open a file.
        /// </summary>
        IMenuUserAction OpenFileUserAction { get; }

        /// <summary>
        /// Useraction to open and rebuild a file.
        /// </summary>
        IMenuUserAction OpenAndRebuildFileUserAction { get; }

        /// <summary>
        /// Useraction to open a recent file.
        /// </summary>
        IMenuUserAction OpenRecentUserAction { get; }

        /// <summary>
        /// Useraction to open and import a recent file.
        /// </summary>
        IMenuUserAction OpenImportRecentUserAction { get; }

        /// <summary>
        /// Useraction to push the given selections to the criteria panel
        /// </summary>
        IMenuUserAction PushToCriteriaPanelUserAction { get; }  

        /// <summary>
        /// Useraction to remove unmeasured features from frames of selected clouds
        /// </summary>
        IMenuUserAction RemoveUnMeasuredFeaturesUserAction { get; }

        /// <summary>
        /// Useraction to make offset copies of the items
        /// </summary>
        IMenuUserAction MakeOffsetCopiesUserAction { get; }

        /// <summary>
        /// Useraction to force a recompute
        /// </summary>
        IMenuUserAction ForceRefreshUserAction { get; }

        /// <summary>
        /// Useraction to change selected cloud to sweep and all its dependents to measure again
        /// </summary>
        IMenuUserAction OnThingChangeSelectedToysAndSweepUserAction { get; }
         
        /// <summary>
        /// Useraction to invert the cloud selections
        /// </summary>
        IMenuUserAction InvertCloudSelectionUserAction { get; }

        /// <summary>
        /// Import a CAD model 
        /// </summary>
        IUserAction ImportCADUserAction { get; }

        /// <summary>
        /// Reverse the facets of the cad items
        /// </summary>
        ISubscribingUserAction ReverseCadFacesUserAction { get; }

        /// <summary>
        /// Deletes the facets of the cad items
        /// </summary>
        ISubscribingUserAction DeleteCadFacesUserAction { get; }

        /// <summary>
        /// Creates new cad objects from the facets of the cad items
        /// </summary>
        ISubscribingUserAction CreateCadFromFacesUserAction { get; }

        /// <summary>
        /// Extracts the features from a cad item
        /// </summary>
        ISubscribingUserAction ExtractMultipleFeaturesFromCadUserAction { get; }

        /// <summary>
        /// Pushes the selected toy to the properties panel
        /// </summary>
        ISubscribingUserAction PushToPropertiesPanelUserAction { get; }  

        /// <summary>
        /// Adds a scale bar
        /// </summary>
        ISubscribingUserAction AddScaleBarUserAction { get; }

        /// <summary>
        /// Adds a callout
        /// </summary>
        ISubscribingUserAction AddCalloutUserAction { get; } 

        /// <summary>
        /// Adds a regional callout
        /// </summary>
        ISubscribingUserAction AddRegionalCalloutUserAction { get; }

        /// <summary>
        /// Creates a report for the selected items
        /// </summary>
        ISubscribingUserAction CreateReportUserAction { get; }

        /// <summary>
        /// Adds a cross section
        /// </summary>
        ISubscribingUserAction AddCrossSectionUserAction { get; }

        /// <summary>
        /// Adds a QuickDrawing
        /// </summary>
        ISubscribingUserAction AddQuickDrawingUserAction { get; }

        /// <summary>
        /// Adds a drawing
        /// </summary>
        ISubscribingUserAction AddDrawingUserAction { get; }

        /// <summary>
        /// Adds a title page
        /// </summary>
        ISubscribingUserAction AddTitlePageUserAction { get; }

        /// <summary>
        /// Loads a title page
        /// </summary>
        ISubscribingUserAction LoadTitlePageUserAction { get; }

        /// <summary>
        /// Adds a page layout
        /// </summary>
        ISubscribingUserAction AddPageLayoutUserAction { get; }

        /// <summary>
        /// load a page layout
        /// </summary>
        ISubscribingUserAction LoadPageLayoutUserAction { get; }

        /// <summary>
        /// Replaces the source for all cads and clouds with their current sources
        /// </summary>
        ISubscribingUserAction RemeasureAllUserAction { get; }

        /// <summary>
        /// Extracts from a CAD
        /// </summary>
        ISubscribingUserAction ExtractFromCadUserAction { get; }

        /// <summary>
        /// Extracts from a Cloud
        /// </summary>
        ISubscribingUserAction ExtractFromCloudUserAction { get; }

        /// <summary>
        /// Adds a relationship align
        /// </summary>
        ISubscribingUserAction AddRelationshipAlignUserAction { get; }

        /// <summary>
        /// Adds a quick align
        /// </summary>
        ISubscribingUserAction AddQuickAlignUserAction { get; }

        /// <summary>
        /// Adds a RPS align
        /// </summary>
        ISubscribingUserAction AddRpsAlignUserAction { get; }

        /// <summary>
        /// Adds a frame align
        /// </summary>
        ISubscribingUserAction AddFrameAlignUserAction { get; }

        /// <summary>
        /// Adds a fit align
        /// </summary>
        ISubscribingUserAction AddBestFitPtsToPtsAlignUserAction { get; }

        /// <summary>
        /// Adds a cloud to cad comparison
        /// </summary>
        ISubscribingUserAction AddCloudToCADUserAction { get; }

        /// <summary>
        /// Adds a cloud to cloud comparison
        /// </summary>
        ISubscribingUserAction AddCloudToCloudAlignUserAction { get; }

        /// <summary>
        /// Adds a network comparison
        /// </summary>
        ISubscribingUserAction AddNetworkAlignUserAction { get; }
        
        /// <summary>
        /// Adds a linear dimension
        /// </summary>
        ISubscribingUserAction AddLinearDimensionUserAction { get; }

        /// <summary>
        /// Adds an Angular dimension
        /// </summary>
        ISubscribingUserAction AddAngularDimensionUserAction { get; }

        /// <summary>
        /// Adds a circular pattern dimension
        /// </summary>
        ISubscribingUserAction AddCircularPatternDimensionToyUserAction { get; }

        /// <summary>
        /// Adds a comparison dimension
        /// </summary>
        ISubscribingUserAction AddComparisonUserAction { get; }

        /// <summary>
        /// Adds a drift check
        /// </summary>
        ISubscribingUserAction AddDriftCheckUserAction { get; }

        /// <summary>
        /// Adds a automeasure
        /// </summary>
        ISubscribingUserAction AddAutomeasureUserAction { get; }

        /// <summary>
        /// Adds a frame wizard
        /// </summary>
        ISubscribingUserAction AddFrameWizardUserAction { get; }

        /// <summary>
        /// Adds a point group operator
        /// </summary>
        ISubscribingUserAction AddPointGroupOperatorUserAction { get; }

        /// <summary>
        /// Merges all visible clouds
        /// </summary>
        ISubscribingUserAction MergeCloudsUserAction { get; }

        /// <summary>
        /// Adds a watch window
        /// </summary>
        ISubscribingUserAction AddWatchWindowUserAction { get; }

        /// <summary>
        /// Adds a point instrument
        /// </summary>
        ISubscribingUserAction PointInstrumentUserAction { get; }

        /// <summary>
        /// Adds a QuickComparison
        /// </summary>
        ISubscribingUserAction QuickComparisonUserAction { get; }
    }
}
