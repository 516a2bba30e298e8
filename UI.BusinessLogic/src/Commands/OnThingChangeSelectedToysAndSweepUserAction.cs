/*
 * Menu command that tells every computable context toy it has changed, then demands a dirt sweep
 * and shows a toast listing what was recomputed. Enabling and executing use the same filter, so
 * the command is off when no context toy implements IComputable. The notifications, the sweep and
 * the toast run in that order on a background task.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Issues a OnThingChange to all currently selected toys, and then dirt sweeps.
    /// </summary>
    public class OnThingChangeSelectedToysAndSweepUserAction : SubscribingUserAction, IMenuUserAction
    {
        protected override Subscriptions Subscription => Subscriptions.Selection;

        protected override async Task OnExecute()
        {
            var toys = ComputableToys;
            if (!toys.Any())
                return;

            await Task.Run(async () =>
            {
                // The dirt sweep runs only after every item has been notified.
                toys.ForEach(t => t.OnThingChangedAutoCancel());
                await Facade.DemandDirtSweep();
                // More than ten toys show a fixed text. Otherwise the names are joined with the
                // culture's list separator plus a space, for example "A, B, C" when the separator
                // is a comma.
                var listToList = toys.Count > 10 ? Strings.MoreThanTen : string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ", toys.Select(toy => toy.Name));
                var payload = new ShowToastPayload(Localization.Strings.ItemsRecomputed,
                    string.Format(Strings.RecomputedItemsList, listToList) ,
                    ToastSeverity.Notification);
                UserAction.Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
            });
        }

        protected override bool OnCanExecute()
        {
            return ComputableToys.Any();
        }

        /// <summary>
        /// Rebuilt from the current context toys on each access, so OnCanExecute and OnExecute each
        /// filter afresh.
        /// </summary>
        private List<Toy> ComputableToys => ContextToys.Where(toy => toy is IComputable).ToList();

        public override string MenuTitle => Strings.RecomputeSelectedItemsMenuTitle;
        public override string InputGestureText => "Ctrl+Alt+Shift+R";

    }
}
