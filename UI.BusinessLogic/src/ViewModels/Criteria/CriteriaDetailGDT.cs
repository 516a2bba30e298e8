/*
 * Presents one geometric tolerance criterion as a length criterion detail. Pass state, error text,
 * tolerances and amount out are read straight from the CriteriaGDT held in Criteria.Criteria. The
 * constructor builds a GDTViewModel from a one-entry map that links the criterion's check toy to
 * its first bucket holder. That view model supplies the tolerance text when no high tolerance is
 * shown, and it is disposed along with this detail. Display values are created on first access and
 * then reused, while CheckToys and GetEditorDialog build new objects on every read.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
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
    public class CriteriaDetailGDT : CriteriaDetailLength, ICriteriaDetailGDT
    {
        public CriteriaDetailGDT(TolerancedCriteriaDouble criteria, ITolerancedCriteriaSet critSource, IFacade facade, ICriteria host, int startingIndex)
            : base(criteria, critSource, facade, host, startingIndex)
        {
            // A single-entry map, since this detail wraps exactly one check toy; the
            // multi-criteria variant builds the same shape from several sources.
            var toys = new Dictionary<GDTCheckToy, IGDTBucket> { { CheckToy, CheckToy.GetFirstGDTBucketHolder() } };

            GDTViewModel = new GDTViewModel(facade, toys, null);
        }

        /// <summary>
        /// Casts the wrapped criterion to CriteriaGDT; every GDT-specific display value here
        /// depends on that cast succeeding.
        /// </summary>
        public GDTCheckToy CheckToy => ((CriteriaGDT)Criteria.Criteria).Check;

        [Refreshable]
        public GDTViewModel GDTViewModel { get; }

        #region Display Items

        private BoolValue _didPass;

        [Refreshable]
        public BoolValue DidPass => _didPass ?? (_didPass = new BoolValue(null, DisplayPropertyTooltip.None)
        {
            DataSource = () => ((CriteriaGDT)Criteria.Criteria).DidPass
        });

        public List<GDTCheckToy> CheckToys => new List<GDTCheckToy> { CheckToy };

        private TextValue _errorMessage;
        [Refreshable]
        public TextValue ErrorMessage => _errorMessage ??= new TextValue(() => _facade, () => Strings.Error_Message)
        {
            DataSource = () => ((CriteriaGDT)Criteria.Criteria).ErrorMessages
        };

        public override string ToleranceString
        {
            get
            {
                // With no high tolerance to display, the text comes from the GDT view model's
                // tolerance wrapper instead of the formatted high/low pair.
                if (!HighTol.DisplayValue.Value.HasValue)
                {
                    return GDTViewModel.ToleranceAndMaterialModifierGdtWrapper.Tolerance.BindableText;
                }

                return ToleranceHelper.GetToleranceString(true, true,
                    HighTol.BindableText, LowTol.BindableText, HighTol.BuildingValue, LowTol.BuildingValue, true, false);
            }
        }

        /// <summary>
        /// LowTol, HighTol and AmtOut override the base values so they read from the CriteriaGDT;
        /// each field is filled on first read and reused afterwards.
        /// </summary>
        public override LengthValue LowTol
        {
            get
            {
                if (_lowTol == null)
                {
                    _lowTol = new LengthValue(() => _facade, () => Strings.Low_Tolerance)
                    {
                        DataSource = () => ((CriteriaGDT)Criteria.Criteria).LowTolerance
                    };
                }

                return _lowTol;
            }
        }

        public override LengthValue HighTol
        {
            get
            {
                if (_highTol == null)
                {
                    _highTol = new LengthValue(() => _facade, () => Strings.High_Tolerance)
                    {
                        DataSource = () => ((CriteriaGDT)Criteria.Criteria).HighTolerance
                    };
                }

                return _highTol;
            }
        }

        [Refreshable]
        public override LengthValue AmtOut
        {
            get
            {
                if (_amtOut == null)
                {
                    _amtOut = new LengthValue(() => _facade, () => Strings.Amount_Out)
                    {
                        DataSource = () => ((CriteriaGDT)Criteria.Criteria).AmountOut
                    };
                }

                return _amtOut;
            }
        }

        public override CriteriaDeviationState CriteriaDeviationState
        {
            get
            {
                // Example: a null AmountOut gives NoValue, a value that IsZeroWithinTolerance
                // accepts gives InTolerance, and any other value gives OutOfTolerance.
                var deviation = ((CriteriaGDT)Criteria.Criteria).AmountOut;
                if (!deviation.HasValue)
                {
                    return CriteriaDeviationState.NoValue;
                }
                if (deviation.Value.IsZeroWithinTolerance())
                {
                    return CriteriaDeviationState.InTolerance;
                }

                return CriteriaDeviationState.OutOfTolerance;
            }
        }

        #endregion

        /// <summary>
        /// A new editor is built on each read, over a one-item list holding this detail's check
        /// toy.
        /// </summary>
        public override IViewBoss GetEditorDialog => new GDTEditorViewModel(_facade, CheckToy.YieldList());

        protected override void OnDispose()
        {
            // The GDT view model is released before the base disposal runs.
            GDTViewModel?.Dispose();
            base.OnDispose();
        }

        /// <inheritdoc />
        protected override bool IsEqual(ICriteriaDetail o)
        {
            if (o is not CriteriaDetailGDT cdGDT)
            {
                return false;
            }

            // Each of this detail's check toys must equal some check toy of the other detail
            // before the base comparison is consulted; a detail of another type fails at once.
            foreach (var gdtItem in CheckToys)
            {
                if (!cdGDT.CheckToys.Any(c => c.Equals(gdtItem)))
                {
                    return false;
                }
            }

            return base.IsEqual(o);
        }
    }
}
