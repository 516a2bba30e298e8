/*
 * Base for GD&T section view models that read the current checks through a delegate on each access
 * and filter them to one check type. Visibility depends on whether every check is of that type.
 * The base also flags mixed values on a length and provides a length value whose read-only state
 * is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Components
{
    public class RefreshableGDTBase<TGDTCheck> : RefreshParentViewModel where TGDTCheck : GDTCheckToy
    {
        protected readonly Func<IList<GDTCheckToy>> _getChecks;

        public RefreshableGDTBase(Action refreshParent, IFacade facade, Func<IList<GDTCheckToy>> getChecks) : base(refreshParent, facade)
        {
            _getChecks = getChecks;
        }

        public List<GDTCheckToy> CheckToysBase => new List<GDTCheckToy>(_getChecks());

        public GarsaliaThreadSafeList<TGDTCheck> CheckToys
        {
            get
            {
                // A new list is built on each read, so changes made to it do not reach the source
                // list.
                var toys = new GarsaliaThreadSafeList<TGDTCheck>();
                toys.AddRange(_getChecks().OfType<TGDTCheck>());
                return toys;
            }
        }

        /// <summary>
        /// True only when every check is a TGDTCheck. With no checks, both counts are zero and the
        /// result is true.
        /// </summary>
        public virtual bool IsVisible => _getChecks().Count == CheckToys.Count;
        
        protected double? GetDataSourceAndCheckDiffValues(IEnumerable<double?> values, LengthValue lengthValue)
        {
            // A null result is taken to mean the values disagree and flags the length value. The
            // flag is cleared again when the values agree.
            var dataSource = values.Define(v => v, false);
            lengthValue.RepresentsDifferentValues = dataSource == null;
            return dataSource;
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(IsVisible));
        }

        protected class SimplifiedMultiLengthValue : LengthValue
        {
            private readonly bool _readOnly;

            public SimplifiedMultiLengthValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip toolTip = DisplayPropertyTooltip.None, bool readOnly = false) : base(facade, label, toolTip, readOnly)
            {
                _readOnly = readOnly;
            }

            public override bool IsReadOnly
            {
                get => _readOnly;
                // Writes are ignored, so the constructor flag stays in force.
                protected set { }
            }
        }
    }
}
