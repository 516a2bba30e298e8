/*
 * Combines several single GDT criterion details into one multi-selection detail, deriving each
 * shown value from all SourceItems together. Pass state and error text are folded so that a shared
 * answer is shown, while disagreement or missing data yields null or false. One GDTViewModel spans
 * every source's check toy and supplies the tolerance text when no high tolerance is shown. The
 * editor dialog receives the full check-toy list, and the view model is disposed with this detail.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class MultiCriteriaDetailGDT : MultiCriteriaDetailLength, ICriteriaDetailGDT
    {
        public MultiCriteriaDetailGDT(List<CriteriaDetailGDT> sourceItems, IFacade facade)
            : base(sourceItems.ConvertAll(gdt => gdt as CriteriaDetailViewModel<LengthValue, DisplayLength>), facade)
        {
            // ToDictionary throws ArgumentException if two sources have equal check toys, so the
            // sources must carry distinct checks.
            var toys = sourceItems.ToDictionary(c => c.CheckToy, ct => ct.CheckToy.GetFirstGDTBucketHolder());

            GDTViewModel = new GDTViewModel(facade, toys, null);
        }

        #region Display Items

        [Refreshable]
        public GDTViewModel GDTViewModel { get; }

        private BoolValue _didPass;

        [Refreshable]
        public BoolValue DidPass => _didPass ??= new BoolValue(null, DisplayPropertyTooltip.None)
        { DataSource = () => PassState };

        private bool? PassState
        {
            get
            {
                // Null means no result. Traced: [true, true] gives true; [true, false] gives
                // false; [null, null] gives null; [true, null] gives null because the missing
                // result could still fail; [false, null] gives false because one known failure
                // decides it.
                var passed = SourceItems.OfType<CriteriaDetailGDT>().Select(si => ((CriteriaGDT)si.Criteria.Criteria).DidPass).ToList();
                var total = passed.Count;
                var nulls = passed.Count(ps => ps == null);
                if (nulls == total)
                {
                    return null;
                }

                var trues = passed.Count(ps => ps.Equals(true));
                if (nulls == 0)
                {
                    return trues == total ? true : false;
                }
                else
                {
                    // total - nulls - trues is the count of known failures.
                    if (total - nulls - trues > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

        }

        private TextValue _errorMessage;

        [Refreshable]
        public TextValue ErrorMessage => _errorMessage ??= new TextValue(() => _facade, () => Strings.Error_Message)
        {
            DataSource = () =>
            {
                // Blank or whitespace messages become null so they compare equal to missing ones.
                var criteria = SourceItems.OfType<CriteriaDetailGDT>().Select(c => c.Criteria.Criteria).OfType<CriteriaGDT>().Select(t =>
                 (string.IsNullOrWhiteSpace(t.ErrorMessages)) ? null : t.ErrorMessages).ToList();
                if (!criteria.Any())
                {
                    return null;
                }

                var first = criteria.FirstOrDefault();

                // Shown only when every source carries the same message. For example, two sources
                // with identical text show it translated, while one with text and one blank show
                // nothing.
                if (criteria.All(em => string.Equals(first, em)))
                {
                    return first.Translate();
                }
                return null;
            }
        };

        public override string ToleranceString
        {
            get
            {
                if (!HighTol.DisplayValue.Value.HasValue)
                {
                    return GDTViewModel.ToleranceAndMaterialModifierGdtWrapper.Tolerance.BindableText;
                }

                // If either bound differs across the sources, the helper is told so, whereas the
                // single detail always passes false.
                var hasDifferingValues = HighTol.RepresentsDifferentValues || LowTol.RepresentsDifferentValues;
                return ToleranceHelper.GetToleranceString(true, true,
                    HighTol.BindableText,
                    LowTol.BindableText,
                    HighTol.BuildingValue,
                    LowTol.BuildingValue, true, hasDifferingValues);

            }
        }

        #endregion


        /// <summary>
        /// Rebuilt from SourceItems on each read, in source order; GetEditorDialog and IsEqual both
        /// use this list.
        /// </summary>
        public List<GDTCheckToy> CheckToys => SourceItems.OfType<CriteriaDetailGDT>().Select(c => c.CheckToy).ToList();

        public override IViewBoss GetEditorDialog => new GDTEditorViewModel(_facade, CheckToys);

        protected override void OnDispose()
        {
            GDTViewModel?.Dispose();
            base.OnDispose();
        }

        /// <inheritdoc />
        protected override bool IsEqual(IMultiCriteriaDetail o)
        {
            if (o is not MultiCriteriaDetailGDT mGDT)
            {
                return false;
            }

            // As in the single variant, each of this detail's check toys must be found among the
            // other's before the base comparison runs.
            foreach (var gdtItem in CheckToys)
            {
                if (!mGDT.CheckToys.Any(c => c.Equals(gdtItem)))
                {
                    return false;
                }
            }

            return base.IsEqual(o);
        }
    }
}
