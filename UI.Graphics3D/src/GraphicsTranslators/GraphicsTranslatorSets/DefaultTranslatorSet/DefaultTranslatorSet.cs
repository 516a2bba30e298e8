using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Text;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys2;
using UI.Graphics3D.ViewModels;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using GARSALIA.UI.Graphics.Utility;
using Size = UI.Interfaces.UI.Size;
using UI.Injection;
using UI.Interfaces.UI;
using GARSALIA.Data.Metrology;

namespace UI.Graphics3D.GraphicsTranslators.GraphicsTranslatorSets.DefaultTranslatorSet
{
    /// <summary>
    /// Default <see cref="IGraphicsTranslatorSet"/>
    /// Used whenever no other translator set was found / applicable
    /// </summary>
    public class DefaultTranslatorSet : GraphicsTranslatorSetBase, IExposeGraphicsPaneViewModel
    {
        private IFacade _facade;

        private readonly GraphicsPaneViewModel _paneVm;

        /// <summary>
        /// Unified method to return the given <see cref="IGraphicsPaneViewModel"/> referenced by this particular GraphicsTranslatorSet.
        /// </summary>
        public IGraphicsPaneViewModel GraphicsPaneViewModel
        {
            get { return _paneVm; }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public DefaultTranslatorSet(IFacade facade, IGraphicsPaneViewModel paneVm, Type attrType)
        {
            _facade = facade;
            _paneVm = paneVm as GraphicsPaneViewModel;

            // find and attach default translators
            FindAndAttachTranslatorsWithAttribute(attrType, paneVm);
        }

        /// <summary>
        /// Callouts that are AncestorHidden are still laid out, which keeps their space
        /// reserved even though they are marked hidden below.
        /// </summary>
        protected virtual bool IsValidCalloutForAutoArrange(CalloutToyViewModelBase candidate)
        {
            return candidate.VisibilityState == VisibilityState.Visible || candidate.VisibilityState == VisibilityState.AncestorHidden;
        }

        /// <summary>
        /// Overrides the OnSceneUpdate to autolayout callouts.
        /// </summary>
        /// <param name="gfxSetDict"></param>
        public override void OnSceneUpdate(IReadOnlyDictionary<object, GraphicsEntitySet> gfxSetDict)
        {
            if (_paneVm?.GraphicSettings.AutoArrangeCallouts == true)
            {
                var layoutRegion = GraphicsPaneViewModel.LabelLayoutRegion;

                // A layout board with almost no area, below 0.01, would leave no room to place
                // labels, so arranging is skipped.
                if (layoutRegion.Area >= 0.01)
                {
                    // Only callouts that have at least one graphics entity in this scene are
                    // arranged.
                    var callouts = gfxSetDict.Keys.OfType<CalloutToyViewModelBase>()
                        .Where(c => IsValidCalloutForAutoArrange(c) && gfxSetDict[c].Any())
                        .ToList();

                    if (callouts.Any())
                    {
                        var le = new LabelLayoutEngine();
                        le.SetBoard(layoutRegion);

                        // The perturbation values are not in the rectangle's units, so they must
                        // not be scaled with the layout region.
                        le.SetPerturbations(24, 6); // NOTE: NOT IN SAME UNITS AS RECT!

                        var set = new LabelLayoutSet();

                        var actualSize = IoC.GetInstance<IBorderHelper>().GetActualSize(_paneVm.GraphicsPane.AttachPoint);

                        var actualWidth = actualSize.Width;
                        var actualHeight = actualSize.Height;

                        foreach (var callout in callouts)
                        {
                            var item = new LabelLayoutItem
                            {
                                labelRect = new NRectangle(new NVector2D(callout.ViewRelativeLeft * actualWidth, callout.ViewRelativeTop * actualHeight),
                                                           new NFreeVector2D(callout.ViewWidth, callout.ViewHeight)),

                                sourceData = callout.Toy,

                                show = callout.VisibilityState == VisibilityState.Visible
                            };

                            var anchor = callout.DataVM?.CalloutInfo?.GetAnchor();

                            // Without an anchor, the label is laid out with no leader target.
                            if (anchor != null)
                            {
                                // anchor is available, we can assign it
                                var listPoints = anchor.Yield().ToList();

                                //get the point of the first vector, (as per anchor) and return it as a UI layout point
                                var point = GfxDirect.ConvertWorldToUILayout(listPoints,
                                                                             layoutRegion.Size.x,
                                                                             layoutRegion.Size.y)
                                                     .FirstOrDefault();

                                item.anchorPoint = new NVector2D(point.x, point.y);
                            }

                            set.labels.Add(item);
                        }

                        le.LabelSet = set;

                        // Check that _paneVm.GraphicSettings hasn't been disposed
                        if (_paneVm?.GraphicSettings.AutoArrangeCallouts == true)
                        {
                            _paneVm.LayoutWrapper.OnGraphicsUpdate(le);
                        }
                    }
                }
            }
        }
    }
}
