/*
 * Describes one instrument model offered by an add-in and is exported through composition as
 * IInstrumentAddInInfo. Init fills its fields from an XML element and stores a callback that loads
 * the add-in; the add-in object, assembly name and version are loaded on first use and cached. The
 * image also loads lazily, with a fallback picture.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Logging;

// ReSharper disable ExplicitCallerInfoArgument

namespace UI.BusinessLogic.Models
{
	[Export( typeof( IInstrumentAddInInfo ) )]
	public class InstrumentAddInInfo : GarsaliaLightVmBase, IInstrumentAddInInfo
	{
		/// <summary>
		/// Maps each public static field name of InstType to its value, so Init can turn the Class
		/// attribute text into a category.
		/// </summary>
		private static readonly Dictionary<string, InstType> InstTypeLookup =
			typeof(InstType).GetFields( BindingFlags.Public | BindingFlags.Static ).ToDictionary(fi => fi.Name, fi => (InstType) fi.GetValue( fi ) );

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "InstrumentTokenClass" );

		private AddInInfo _addIn;
		private string _listFile;
		private Image _innerPic;
		private string _modelDir;

		private Func<AddInInfo> _tokenizer;
		public IInstrumentOem Parent { get; private set; }
		/// <summary>
		/// The first access to any of these three runs the callback stored by Init and caches the
		/// result, so Init must have run first.
		/// </summary>
		public object AddIn => (_addIn ?? ( _addIn = _tokenizer() ) ).AddIn;
		public string AddInAssemblyName => ( _addIn ?? ( _addIn = _tokenizer() ) ).FullName;
		public string AddInVersion => ( _addIn ?? ( _addIn = _tokenizer() ) ).Version;

		public string ModelIdEx => AddInAssemblyName + "||" + AddInVersion + "||" + ModelId;

		public string ModelId { get; private set; }
		public bool ShowInList { get; private set; }

		public string ListFile => _listFile ?? ( _listFile = GetListFile() );

		private string GetListFile()
		{
			// Keeps the text after the last dot: Lib.Drivers.Tracker gives Tracker.lst.
			return AddInAssemblyName.Split( '.' ).Last() + ".lst";
		}

		public string ListFileId { get; private set; }

		public string Name { get; private set; }
		public string Description { get; private set; }

		public InstType Category { get; private set; }

		public string UncertaintyProfile { get; private set; }

		#region Image
		public string ImageFile { get; private set; }

		public Image MyImage
		{
			get
			{
				if( _innerPic == null )
				{
					try
					{
						// Any failure loading the configured image falls back to the simulator
						// picture; if that fails too, the exception propagates and nothing is
						// cached.
						_innerPic = Image.FromFile( ImageFile );
					}
					catch
					{
						_innerPic = Image.FromFile( _modelDir + @"\Pictures\Simulator_Tracker.png" );
					}
				}
				return _innerPic;
			}
		}

		#endregion

		public string Logo => Parent?.Logo;

		public InstrumentAddInInfo()
		{
		}

		#region Methods

		public void Init( IInstrumentOem par, Func<object> tokenizer, XmlNode namedInstrument, string modelDir)
		{
			// The callback is stored even without an XML element, so the lazy add-in members work
			// after the early return.
			_tokenizer = () => tokenizer() as AddInInfo;
			if( namedInstrument == null )
				return;

			Parent = par;

			var parLogName = par?.Name ?? "<unknown>";
			_modelDir = modelDir;

			// With a default instrument key configured, the list file name is computed now, which
			// loads the add-in during Init.
			if( !string.IsNullOrWhiteSpace( OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey ) )
				_listFile = GetListFile();

			// Convert.ToBoolean returns false for a missing attribute and throws for text other
			// than true or false.
			ShowInList = Convert.ToBoolean( namedInstrument.Attributes[ "Show" ]?.InnerText );
			Name = namedInstrument[ "Name" ]?.InnerText;
			if( Name == null )
				logger.Error( $"Name undefined for {parLogName}" );

			Description = namedInstrument[ "Description" ]?.InnerText;
			if( Description == null )
				logger.Error( $"Description undefined for {parLogName}:{Name}" );

			// A missing Image element leaves a path ending in the Pictures folder, which MyImage
			// then replaces with the fallback.
			ImageFile = modelDir + @"\Pictures\" + namedInstrument[ "Image" ]?.InnerText;

			ModelId = namedInstrument[ "ModelID" ]?.InnerText;
			if( ModelId == null )
				logger.Error( $"ModelId undefined for {parLogName}:{Name}" );
			ListFileId = namedInstrument[ "ListFileID" ]?.InnerText;
			if( ListFileId == null )
				logger.Error( $"ListFileID undefined for {parLogName}:{Name}" );

			UncertaintyProfile = namedInstrument[ "Uncertainty" ]?.InnerText;
			if( UncertaintyProfile != null )
				logger.Info( $"Uncertainty for {parLogName}:{Name} = {UncertaintyProfile}" );

			var classString = namedInstrument.Attributes[ "Class" ].InnerText;
			// Class names not found in the case-sensitive lookup map to InstType.Other.
			Category = InstTypeLookup.TryGetValue( classString, out var i ) ? i : InstType.Other;
		}

		#endregion
	}
}
