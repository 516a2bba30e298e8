/*
 * Action request that refreshes one object's graphics. It finds the object's translator in the
 * pane's translator set and lets that translator update the object at UpdateLevel. The translator
 * is given the provider and any entity set the pane already tracks for the object. A null object
 * is logged and skipped.
 */
using GARSALIA.Logging;
namespace GARSALIA.GraphicsPanes
{
    internal class UpdateGraphicsForObjectRequest : ActionRequest
    {
        private ILogIt logger = LogItFactory.Instance.GetLogger(nameof(UpdateGraphicsForObjectRequest));

        public object Ob { get; set; }

        public int UpdateLevel { get; set; }

        public UpdateGraphicsForObjectRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {Ob?.GetType().Name ?? "null"}, UpdateLevel={UpdateLevel}";
        }

        public override bool DoesRequestPassObjectFilter()
        {
            return Pane.DoesObjectPassFilter(Ob);
        }

        public override void ProcessRequest()
        {
            if (Ob == null)
            {
                logger.Error($"object is null");
                return;
            }

            var theTranslator = Pane.TranslatorSet.GetTranslatorForObject(Ob);

            // An object with no translator is skipped silently, unlike a null object.
            if (theTranslator == null)
                return;

            var entitySet = Pane.GetTrackedGraphicsEntitiesForObject(Ob);

            theTranslator.OnUpdateObjectRequest(Ob, UpdateLevel, Pane.GraphicsProvider, entitySet);
        }
    }
}
