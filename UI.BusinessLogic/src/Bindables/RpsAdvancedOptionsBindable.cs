/*
 * Keeps a toy and exposes its view model as an RpsAlignmentViewModel; it stores nothing else.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using GARSALIA.Core;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Injection;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.DisplayProperties;
using GARSALIA.Logging;

namespace UI.BusinessLogic.Bindables
{
    public class RpsAdvancedOptionsBindable
    {
        private readonly Toy _toy;

        /// <summary>
        /// Evaluated on every read; the as cast gives null when the toy's view model is of another
        /// type.
        /// </summary>
        public RpsAlignmentViewModel AlignmentVm => _toy.GetViewModel() as RpsAlignmentViewModel;

        public RpsAdvancedOptionsBindable(Toy toy)
        {
            _toy = toy;
        }
    }
}
