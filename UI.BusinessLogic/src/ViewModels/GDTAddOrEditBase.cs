/*
 * Shares one modal GD&T editor between editing existing checks and adding new ones. Each check is
 * paired with a bucket holder, and the pairs go into a GDTViewModel. Changes go through an
 * OperationGrouper that is created on the first Load. Apply accepts the grouped changes, while
 * Cancel and closing the window cancel them. In add mode, Load first runs an AddGDTCheckCommand
 * for each new check, one after another, and blocks until all of them have finished.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using System.Threading.Tasks;
using UI.BusinessLogic.DisplayProperties;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public abstract class GDTAddOrEditBase : ViewBoss
    {
        /// <summary>
        /// Null until Load runs, so Apply, Cancel and Closing depend on Load having been called
        /// first.
        /// </summary>
        public OperationGrouper OperationGrouper { get; private set; } = null;

        private string _cmdDescription;

        private Bindables.Components.GDTViewModel _gdtViewModel;
        [Refreshable]
        public UI.BusinessLogic.Bindables.Components.GDTViewModel GDTViewModel
        {
            get
            {
                return _gdtViewModel;
            }
            set
            {
                _gdtViewModel = value;
                RaisePropertyChanged(nameof(GDTViewModel));
            }
        }

        /// <summary>
        /// Filled only by the add constructor. It stays null when editing, which is how Load tells
        /// the two modes apart.
        /// </summary>
        private readonly Dictionary<GDTCheckToy, IGDTBucket> _addedCheckToysToBucketHolders;

        protected GDTAddOrEditBase(IFacade facade, List<GDTCheckToy> checkToys, string cmdDescription) : base(new WindowParameters(modal: true), null, true, true, true, false, facade)
        {
            // Each existing check is paired with its first bucket holder. ToDictionary throws if
            // the same check appears twice.
            var checkToysToBucketHolders =
                checkToys.ToDictionary(c => c, c => c.GetFirstGDTBucketHolder());
                
            CommonInit(facade, checkToysToBucketHolders, cmdDescription);
        }

        public GDTAddOrEditBase(IFacade facade, List<IGDTBucket> bucketHolders, string cmdDescription)
            : base(new WindowParameters(modal: true), null, true, true, true, false, facade)
        {
            _addedCheckToysToBucketHolders = new Dictionary<GDTCheckToy, IGDTBucket>();

            foreach (var bucketHolder in bucketHolders)
            {
                // Every bucket holder gets a new true-position check, which Load then adds through
                // commands.
                var checkToy = new GDTCheckTruePositionToy();

                _addedCheckToysToBucketHolders.Add(checkToy, bucketHolder);
            }

            CommonInit(facade, _addedCheckToysToBucketHolders, cmdDescription);
        }

        private void CommonInit(IFacade facade, Dictionary<GDTCheckToy, IGDTBucket> checkToysToBucketHolders, string cmdDescription)
        {
            // ForceClose is passed on, so the GDTViewModel can close this window.
            GDTViewModel = new Bindables.Components.GDTViewModel(facade, checkToysToBucketHolders, ForceClose);
            _cmdDescription = cmdDescription;
        }

        public string AddEditLabel { get; protected set; }

        public System.Windows.Input.ICommand Apply
            => new AsyncDelegateCommand<object>(async _ =>
            {
                await OperationGrouper.Accept();
                ForceClose();
            });

        public override bool Closing()
        {
            // Not awaited, so the window can close before the cancel finishes.
            OperationGrouper.CancelChanges();

            return base.Closing();
        }

        public System.Windows.Input.ICommand Cancel
            => new AsyncDelegateCommand(async _ =>
            {
                await OperationGrouper.CancelChanges();
                ForceClose();
            });

        public override string Title
            => Strings.GD_T_Editor;

        public override void Load(IGarsaliaWindow window = null)
        {
            base.Load(window);
            // The guard stops a repeated Load from creating a new grouper and adding the new
            // checks a second time.
            if (OperationGrouper == null)
            {
                OperationGrouper =
                    new OperationGrouper(Facade, _cmdDescription);

                if (_addedCheckToysToBucketHolders is null) return;

                // The add commands are awaited one at a time inside Task.Run, and Wait blocks Load
                // until the last one has run.
                Task.Run(async () =>
                             {
                                 foreach (var kvp in _addedCheckToysToBucketHolders)
                                 {
                                     var addCmd = new AddGDTCheckCommand(Facade, kvp.Key, kvp.Value);

                                     await addCmd.Run();
                                 }
                             }).Wait();
            }
        }

        /// <summary>
        /// Both the add and the edit view models show the same view.
        /// </summary>
        public override string MatchingViewOverride { get { return "GDTEditorView"; } }
    }

    public class GDTEditorViewModel : GDTAddOrEditBase
    {
        public GDTEditorViewModel(IFacade facade, List<GDTCheckToy> checkToys)
            : base(facade, checkToys, Strings.Edit_GD_T_Check)
        {
            // When editing, the confirm button reads OK, and the grouped changes are described as
            // an edit.
            AddEditLabel = Strings.OK;
        }
    }

    public class GDTAddViewModel : GDTAddOrEditBase
    {
        public GDTAddViewModel(IFacade facade, List<IGDTBucket> gdtBucketHolders)
            : base(facade, gdtBucketHolders, Strings.Add_GD_T_Check)
        {
            // When adding, the confirm button reads Add, and the grouped changes are described as
            // an add.
            AddEditLabel = Strings.Add;
        }
    }
}
