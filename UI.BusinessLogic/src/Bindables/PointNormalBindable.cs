/*
 * Provides create and delete buttons for the normal of one point toy, each built on first read,
 * cached, and shown or hidden according to whether the point currently has a normal. Create stores
 * a default normal by running a SetPointNormalCommand itself and then opens the normal edit dialog
 * on the same points. Delete returns a SetPointNormalCommand, built without a newNormal argument,
 * for the caller to run. GetPointNormalBindable builds instances only for point toys and requests
 * a refresh on each new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Create and delete buttons for the optional normal of a single point toy.
    /// </summary>
    public class PointNormalBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Fixed at construction; the visibility checks read its Normal and IsComputed each time
        /// they run, so the buttons follow later changes to the point.
        /// </summary>
        private PointToy PointToy { get; }

        public PointNormalBindable(IFacade facade, PointToy pointToy)
        {
            _facade = facade;
            PointToy = pointToy;
        }

        #region CreateNormal
        private ButtonValue _createNormal;
        [Mapping.Property(group: Mapping.Group.None, Composite = Mapping.CompositeGroup.Normal, Group = Mapping.Group.Geometry)]
        public ButtonValue CreateNormal
        {
            get
            {
                if (_createNormal == null)
                {
                    // For a non-computed point exactly one of Create and Delete is visible, since
                    // one needs a null normal and the other a non-null one. A computed point
                    // without a normal shows neither button.
                    _createNormal = new ButtonValue(() => Strings.Create,
                                                    () => Strings.Create,
                                                    DisplayPropertyTooltip.None,
                                                    HorizontalAlignment.Left)
                                    {
                                        VisibilityCheck = () => (PointToy.Normal == null) && !PointToy.IsComputed,
                                        OnUserClicked = () => {
                                                                  // Materialised before the async work starts, so
                                                                  // storing the normal and building the dialog view
                                                                  // models use the same points. Data yields only this
                                                                  // PointToy, so the list holds one point.
                                                                  var ptToys = _createNormal.Data().OfType<PointToy>().ToList();
                                                                  // The dialog opens once the default normal is stored;
                                                                  // Execute awaits the work and logs a failure.
                                                                  new AsyncDelegateCommand(async _ =>
                                                                  {
                                                                      await SetDefaultNormalOnPoints(ptToys);
                                                                      var viewModels = ptToys.Select(t => t.GetViewModel<IPhysicalToyViewModel>(_facade));
                                                                      // The panel supplier reads the facade's property
                                                                      // panel view model each time it is called, rather
                                                                      // than taking a panel from a caller.
                                                                      var dummy = new Components.EditNormalVectorViewModel(_facade, viewModels, () => _facade.PropertyPanelViewModel, () => Strings.Edit_Normal);
                                                                      dummy.ShowAndForget();
                                                                  }).Execute(null);

                                                                  // The click returns at once, because Execute is
                                                                  // started without waiting for it; the async command
                                                                  // does all the work.
                                                                  return null;
                                                              },
                                        Data = () => PointToy.Yield()
                                    };
                }

                return _createNormal;
            }
        }

        /// <summary>
        /// The working frame is read when this runs, at click time, so the default follows the
        /// current frame rather than the one in use when the button was built.
        /// </summary>
        private async Task SetDefaultNormalOnPoints(IEnumerable<PointToy> ptToys)
        {
            // The default normal is the Z axis of the building's current working frame.
            await new SetPointNormalCommand(_facade,
                                            ptToys,
                                            newNormal: _facade.Building.Converter.WorkingFrame.GetZAxis()).Run();
        }
        #endregion

        #region DeleteNormal
        private ButtonValue _deleteNormal;

        [Mapping.Property(group: Mapping.Group.None, Composite = Mapping.CompositeGroup.Normal, Group = Mapping.Group.Geometry)]
        public ButtonValue DeleteNormal
        {
            get
            {
                if (_deleteNormal == null)
                {
                    // Unlike Create, visibility here does not check IsComputed, so a computed
                    // point that has a normal still shows Delete.
                    _deleteNormal = new ButtonValue(() => Strings.Delete,
                                                    () => Strings.Delete,
                                                    DisplayPropertyTooltip.None,
                                                    HorizontalAlignment.Left)
                                    {
                                        VisibilityCheck = () => PointToy.Normal != null,
                                        OnUserClicked = GetSetPointNormalCommand
                                    };
                }

                return _deleteNormal;
            }
        }

        /// <summary>
        /// Assigned as a method group, so every click builds a fresh command for this one point.
        /// </summary>
        private SetPointNormalCommand GetSetPointNormalCommand()
        {
            var pointToy = PointToy;

            return new SetPointNormalCommand(_facade, pointToy.Yield());
        }
        #endregion

        /// <summary>
        /// Returns null for anything that is not a PointToy, including null, and requests an
        /// initial refresh for a new instance.
        /// </summary>
        public static PointNormalBindable GetPointNormalBindable(IFacade facade, PhysicalToy physicalToy)
        {
            if (!(physicalToy is PointToy ptToy))
            {
                return null;
            }

            var normalBindable = new PointNormalBindable(facade, ptToy);
            // The refresh is requested before the instance is returned to the caller.
            facade.RequestRefresh(normalBindable);

            return normalBindable;
        }
    }
}
