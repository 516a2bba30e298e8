/*
 * Prompt step that, on start, makes sure an alignment's actual input bucket is not empty. If the
 * bucket has no children, it creates a cloud bundle at the building root and copies it into that
 * bucket; if the bucket already holds anything, nothing is created.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Create an empty CloudBundle before continueing. So long as user selects 
    /// a child measurement of the bundle it will complete. 
    /// </summary>
    public class CreateCloudBundleIfNoneSelectedStep : PromptStepBase
    {
        private readonly Func<Alignment> _toy;

        public CreateCloudBundleIfNoneSelectedStep(Func<Alignment> toy)
            : base()
        {
            _toy = toy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CreateCloudBundleIfNoneSelectedStep(_toy);
        }

        protected override async Task OnBegin()
        {
            // The base start logic runs before the bucket is inspected.
            await base.OnBegin();

            var align = _toy.Invoke();
            if (align.GetActualInputBucket().Children.Any()) return;

            var cmd = new CreateCloudBundleCommand(Facade, Facade.Building.Root, true);
            await cmd.Run();

            // Of the cubbies the create command reports, only those whose toy is a CloudBundle are
            // copied; this relies on the first command's Run having completed.
            var cmd2 = new CopyCommand(Facade, cmd.NewCubbiesCreated.Where(cub => cub.GetToy() is CloudBundle),
                                                align.GetActualInputBucket());

            await cmd2.Run();
        }
    }
}
