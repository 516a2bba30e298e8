/*
 * Presents a GD&T check toy: it picks an icon from the check's concrete type and offers an edit
 * button that opens the GD&T editor on the toy. Serialization adds nothing beyond the base class.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.Commands;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [System.Serializable]
    public class GDTCheckToyViewModel : ToyViewModel<GDTCheckToy>
    {
        protected GDTCheckToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Unlike the construction and bucket view models here, a GD&amp;T check starts visible.
        /// </summary>
        public GDTCheckToyViewModel(GDTCheckToy checkToy, IFacade facade)
            : base(checkToy, facade, VisibilityState.Visible)
        {
        }

        public override string IconResource
        {
            get
            {
                // The type tests run in order and the first match wins. A toy of any type not
                // listed here gets UndefinedIcon, and so does a null toy, since an is test on null
                // is false.
                if (Toy is GDTCheckAngularityToy)
                    return "GDTAngularityIcon";
                if (Toy is GDTCheckCircularityToy)
                    return "GDTCircularityIcon";
                if (Toy is GDTCheckCircularRunoutToy)
                    return "GDTCircularRunoutIcon";
                if (Toy is GDTCheckCompositeLineProfileToy)
                    return "GDTCompositeLineProfileIcon";
                if (Toy is GDTCheckCompositeSurfaceProfileToy)
                    return "GDTCompositeSurfaceProfileIcon";
                if (Toy is GDTCheckCompositeTruePositionToy)
                    return "GDTCompositeTruePositionIcon";
                if (Toy is GDTCheckConcentricityToy)
                    return "GDTConcentricityIcon";
                if (Toy is GDTCheckCylindricityToy)
                    return "GDTCylindricityIcon";
                if (Toy is GDTCheckDiameterToy)
                    return "GDTDiameterIcon";
                if (Toy is GDTCheckFlatnessToy)
                    return "GDTFlatnessIcon";
                if (Toy is GDTCheckLineProfileToy)
                    return "GDTLineProfileIcon";
                if (Toy is GDTCheckParallelismToy)
                    return "GDTParallelismIcon";
                if (Toy is GDTCheckPerpendicularityToy)
                    return "GDTPerpendicularityIcon";
                if (Toy is GDTCheckRadiusToy)
                    return "GDTRadiusIcon";
                if (Toy is GDTCheckStraightnessToy)
                    return "GDTStraightnessIcon";
                if (Toy is GDTCheckSurfaceProfileToy)
                    return "GDTSurfaceProfileIcon";
                if (Toy is GDTCheckTotalRunoutToy)
                    return "GDTTotalRunoutIcon";
                if (Toy is GDTCheckTruePositionToy)
                    return "GDTTruePositionIcon";
                if (Toy is GDTCheckWidthToy)
                    return "GDTWidthIcon";
                return "UndefinedIcon";
            }
        }

        private ButtonValue _showGDTSelector;
        [Property(PreferedTemplate = "ButtonNoLabel")]
        public ButtonValue ShowGDTSelector
        {
            get
            {
                // Built once on first read. The click handler reads the toys back through Data
                // rather than using Toy directly, and it keeps only the GDTCheckToy instances, so
                // anything else in the sequence is dropped before the editor opens.
                if (_showGDTSelector == null)
                {
                    _showGDTSelector = new ButtonValue(
                        () => Strings.Edit,
                        () => Strings.Edit,
                        DisplayPropertyTooltip.None
                    );

                    _showGDTSelector.Data = () => Toy.Yield();
                    _showGDTSelector.OnUserClicked = () =>
                    {
                        var gdts = _showGDTSelector.Data.Invoke().OfType<GDTCheckToy>().ToList();
                        var vm = new GDTEditorViewModel(Facade, gdts);
                        // The editor is shown without waiting, and the handler returns null, so
                        // the click gives back no command of its own.
                        vm.ShowAndForget();
                        return null;
                    };
                    _showGDTSelector.VisibilityCheck = () => true;
                }
                return _showGDTSelector;
            }
        }
    }
}
