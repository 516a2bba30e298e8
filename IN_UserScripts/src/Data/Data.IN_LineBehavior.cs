/*
 * Concrete behavior wrappers for line and slot view models; each passes its view model and a newly
 * created matching behavior model to IN_GeomBehavior.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Behaviors;

namespace IN_UserScripts.Data
{
    public class IN_LineBehavior : IN_GeomBehavior<LineBehaviorViewModel>
    {
        public IN_LineBehavior( LineBehaviorViewModel behavior) : base(behavior,new LineBehavior())
        {
        }
    }
    public class IN_SlotBehavior : IN_GeomBehavior<SlotBehaviorViewModel>
    {
        public IN_SlotBehavior(SlotBehaviorViewModel behavior) : base(behavior, new SlotBehavior())
        {
        }
    }
}
