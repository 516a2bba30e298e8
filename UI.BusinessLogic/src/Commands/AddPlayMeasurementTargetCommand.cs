/*
 * Specializes the add-with-data command for measurement targets: the target is cast to
 * MetrologyBuildingToy, its Name names the new toy, and the toy goes into the facade's active play
 * list. A target of any other type throws InvalidCastException during construction.
 */
using GARSALIA.Data.Metrology;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddPlayMeasurementTargetCommand : AddPlayToyWithDataCommand<global::GARSALIA.Data.Metrology.PlayMeasurementTarget, MetrologyBuildingToy>
    {
        public AddPlayMeasurementTargetCommand(global::UI.Interfaces.Data.IFacade facade, IMeasurementTarget measurementTarget, int index = -1) 
            : base(facade, ((MetrologyBuildingToy)measurementTarget).Name, facade.PlayToysManager.ActivePlayList, 
                (MetrologyBuildingToy)measurementTarget, 
                string.Format(Strings.Add_0_Action, Strings.Set_Measurement_Target), index)
        { }

        public override string Description
        {
            get => Strings.Add_Set_Measurement_Target;
            set { }
        }
    }
}
