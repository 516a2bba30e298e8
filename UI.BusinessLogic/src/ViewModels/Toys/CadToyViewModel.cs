/*
 * Presents a CAD toy in the UI with its icons, color choice, callout toggle and callout
 * information. Each instance is counted in the facade's content info: the public constructor and
 * Restore increment the count and OnDispose decrements it, so the count follows creation,
 * restoration and disposal. The special-color flag is kept across serialization and defaults to
 * on.
 */
using System;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Logging;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public class CadToyViewModel : ToyViewModel<CADToy>, IAppearInGraphics, ICalloutProvider, IRefreshable, IColorableToyViewModel
	{
		/// <summary>
		/// Marked NonSerialized, so it starts false after deserialization.
		/// </summary>
		[NonSerialized]
		public bool OneShotAutoscale;
		private bool _usingSpecialColor;
		private ColorBindable _colorBindable;
		private BoolValue _createCallout;

		protected CadToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// When the stored key is absent the flag falls back to true, the same default that a
			// newly built instance gets.
			if (!info.GetValue("UsingSpecialColor", out _usingSpecialColor))
				_usingSpecialColor = true;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("UsingSpecialColor", _usingSpecialColor);
		}
		public CadToyViewModel(CADToy cadToy, IFacade facade) : base(cadToy, facade, VisibilityState.Visible)
		{
			_usingSpecialColor = true;
			facade.FacadeContentInfo.IncrementCadCount();
		}

		public override void Restore()
		{
			base.Restore();
			// The serialization constructor does not count the CAD, so a restored instance is
			// counted here instead.
			Facade.FacadeContentInfo.IncrementCadCount();
		}

		protected override void OnDispose()
		{
			Facade.FacadeContentInfo.DecrementCadCount();
			base.OnDispose();
		}

		public override string IconResource => "CadToyIcon";
		public override string AdornmentIconResource
		{
			// Reading this property also sets AdornmentToolTip: an invalid toy shows a warning
			// icon with the projection-failure text, and a valid one shows a blank template with
			// the tooltip cleared.
			get
			{
				if (!Toy.Valid)
				{
					AdornmentToolTip = Strings.CadProjectionFailedError;
					return "ExclamationIcon";
				}
				AdornmentToolTip = null;
				return "BlankControlTemplate";
			}
		}

		public bool UsingSpecialColor => _usingSpecialColor;

		/// <summary>
		/// Created once; the checkbox text is the CAD-colors label and its state reads
		/// _usingSpecialColor.
		/// </summary>
		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Intersectable = true, Order = 10, PreferedTemplate = "ToyColorTemplate")]
		public ColorBindable ColorBindable => _colorBindable ?? (_colorBindable = GetColorDisplayProperty(true, () => true, () => Strings.Use_CAD_Colors, () => _usingSpecialColor));

		[Property(Group.None, true, 15, "BoolEntryLabelLeft")]
		public BoolValue CreateCallout => _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy));

		private bool _isComputing;
		public override bool IsComputing
		{
			get => _isComputing;
			// Raises the change notification on every assignment, even when the value is
			// unchanged.
			set
			{
				_isComputing = value;
				RaisePropertyChanged(nameof(IsComputing));
			}
		}

		private CadToyCalloutInformation _calloutInfo;
		public ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new CadToyCalloutInformation(Toy));
	}
}
