using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;

namespace UI.Shell.Tests
{
	/// <summary>
	/// The dialogs and panes the program opens find their views the way the program looks them up
	/// (ReflectionHelper.GetView, called by GarsaliaDialogService, ViewBoss and PaneViewModelBase): a
	/// type named as the view-model's MatchingViewOverride, else as its name without "Model", in a
	/// UI.*/GARSALIA.* assembly beside the program, exported to the container the views are made
	/// from; a pane's view is an IView. Read from the built assemblies' metadata, since the WPF views
	/// do not load under Mono.
	/// </summary>
	public class ViewLookupTests
	{
		/// <summary>
		/// The view-models the program opens as a dialog or a pane, by class name. A dialog or pane
		/// whose view is added to the build is added here.
		/// </summary>
		public static readonly string[] ViewModelsTheProgramOpens =
		{
			// instruments
			"AddInstrumentViewModel", "InstrumentConnectionViewModel", "InstrumentActionViewModel", "ApplyUIWithOkButtonViewModel",
			"SetInstrumentActionParametersViewModel", "SwapInstrumentDialogViewModel", "AddToolingViewModel",
			"WatchWindowToleranceViewModel", "WatchWindowViewModel",
			// features and editing
			"EditNameViewModel", "BulkRenameViewModel", "EditNormalVectorViewModel", "EditToleranceDialogViewModel",
			"CreateOffsetPointsViewModel", "MakeNewOffsetPlanesViewModel", "MakeOffsetCopiesViewModel", "ScaleCTEViewModel",
			"CloudFitSettingsViewModel", "ExtractFeaturesFromCadViewModel", "ExtractFeaturesFromCloudViewModel",
			"AddCustomFieldViewModel", "UnitlessCadPromptViewModel", "StatusDialogViewModel",
			// GD&T, criteria, drawings
			"GDTAddViewModel", "GDTEditorViewModel", "CriteriaPanelViewModel", "DrawingFrameSelectViewModel", "DrawingAddObjectsViewModel",
			// options, help, import, charts and reports, licensing
			"ApplicationOptionsViewModel", "DefaultGdtOptionsViewModel", "DefaultUnitsProfileViewModel", "ManipulateGraphicsHelpViewModel",
			"ReleaseNotesViewModel", "GettingStartedViewModel", "UxDeveloperViewModel", "ImportFileViewModel", "ImportFormatEditorViewModel",
			"ErrorSetChartWindowViewModel", "DocumentSettingsViewModel",
			"AboutViewModel", "EulaViewModel", "ActivationShellViewModel", "ManualDeactivationViewModel",
		};

		[Fact]
		public void EveryDialogAndPaneTheProgramOpensFindsItsView()
		{
			// This folder holds the program's assemblies as the program's own does.
			var types = new BuiltTypes(Path.GetDirectoryName(typeof(ViewLookupTests).Assembly.Location));

			var missing = ViewModelsTheProgramOpens.Select(types.WhyNoView).Where(why => why != null).ToList();
			Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
		}

		/// <summary>The types of the program's assemblies in a folder, read from their metadata.</summary>
		private class BuiltTypes
		{
			private readonly Dictionary<string, List<BuiltType>> _byName = new Dictionary<string, List<BuiltType>>();
			private readonly Dictionary<string, BuiltType> _byFullName = new Dictionary<string, BuiltType>();

			public BuiltTypes(string folder)
			{
				foreach (var file in Directory.GetFiles(folder, "*.dll"))
				{
					var name = Path.GetFileName(file);
					if (!name.StartsWith("UI.") && !name.StartsWith("GARSALIA."))
						continue;
					var pe = new PEReader(new MemoryStream(File.ReadAllBytes(file)));
					try
					{
						if (!pe.HasMetadata)
							continue;
					}
					catch (BadImageFormatException)
					{
						continue; // a native library beside the assemblies
					}
					var reader = pe.GetMetadataReader();
					foreach (var handle in reader.TypeDefinitions)
					{
						var type = new BuiltType(pe, reader, handle);
						if (!_byName.TryGetValue(type.Name, out var list))
							_byName[type.Name] = list = new List<BuiltType>();
						list.Add(type);
						_byFullName[type.FullName] = type;
					}
				}
			}

			/// <summary>Why the view-model's view is not found as the program looks it up; null when it is.</summary>
			public string WhyNoView(string viewModelName)
			{
				if (!_byName.TryGetValue(viewModelName, out var viewModels))
					return viewModelName + ": no such view-model";
				var viewModel = viewModels[0];
				var viewName = MatchingViewOverride(viewModel) ?? viewModelName.Replace("Model", "");
				if (!_byName.TryGetValue(viewName, out var views))
					return $"{viewModelName}: no type named {viewName}";
				var view = views[0];
				if (!view.Attributes().Contains("System.Composition.ExportAttribute"))
					return $"{viewModelName}: {viewName} is not exported to the container";
				if (Lineage(viewModel).Any(t => t.FullName == "UI.BusinessLogic.ViewModels.Base.PaneViewModelBase")
				    && !Lineage(view).SelectMany(t => t.Interfaces()).Contains("UI.Interfaces.UI.IView"))
					return $"{viewModelName}: the pane's view {viewName} is not an IView";
				return null;
			}

			/// <summary>The string the nearest MatchingViewOverride getter returns as a literal, or null.</summary>
			private string MatchingViewOverride(BuiltType viewModel)
			{
				foreach (var type in Lineage(viewModel))
				{
					var getter = type.PropertyGetter("MatchingViewOverride");
					if (getter != null)
						return type.ReturnedLiteral(getter.Value);
				}
				return null;
			}

			/// <summary>The type and its base types among the program's assemblies.</summary>
			private IEnumerable<BuiltType> Lineage(BuiltType type)
			{
				for (; type != null; type = type.BaseTypeName() is string name && _byFullName.TryGetValue(name, out var baseType) ? baseType : null)
					yield return type;
			}
		}

		private class BuiltType
		{
			private readonly PEReader _pe;
			private readonly MetadataReader _reader;
			private readonly TypeDefinition _definition;

			public BuiltType(PEReader pe, MetadataReader reader, TypeDefinitionHandle handle)
			{
				_pe = pe;
				_reader = reader;
				_definition = reader.GetTypeDefinition(handle);
				Name = reader.GetString(_definition.Name);
				var ns = reader.GetString(_definition.Namespace);
				FullName = ns.Length == 0 ? Name : ns + "." + Name;
			}

			public string Name { get; }

			public string FullName { get; }

			public string BaseTypeName() => _definition.BaseType.IsNil ? null : NameOf(_definition.BaseType);

			public IEnumerable<string> Interfaces() =>
				_definition.GetInterfaceImplementations().Select(i => NameOf(_reader.GetInterfaceImplementation(i).Interface));

			public IEnumerable<string> Attributes() =>
				_definition.GetCustomAttributes().Select(a => _reader.GetCustomAttribute(a).Constructor)
					.Where(c => c.Kind == HandleKind.MemberReference)
					.Select(c => NameOf(_reader.GetMemberReference((MemberReferenceHandle)c).Parent));

			public MethodDefinitionHandle? PropertyGetter(string name) =>
				_definition.GetProperties().Select(p => _reader.GetPropertyDefinition(p))
					.Where(p => _reader.GetString(p.Name) == name).Select(p => (MethodDefinitionHandle?)p.GetAccessors().Getter).FirstOrDefault();

			/// <summary>The literal a getter returns (its first instruction past nops is ldstr), else null.</summary>
			public string ReturnedLiteral(MethodDefinitionHandle getter)
			{
				var rva = _reader.GetMethodDefinition(getter).RelativeVirtualAddress;
				if (rva == 0)
					return null;
				var il = _pe.GetMethodBody(rva).GetILReader();
				while (il.RemainingBytes > 0)
				{
					var opCode = il.ReadByte();
					if (opCode == 0x00) // nop
						continue;
					return opCode == 0x72 // ldstr
						? _reader.GetUserString(MetadataTokens.UserStringHandle(il.ReadInt32() & 0xFFFFFF))
						: null;
				}
				return null;
			}

			/// <summary>The full name of a type named in this assembly (a generic instance by its generic type).</summary>
			private string NameOf(EntityHandle handle)
			{
				switch (handle.Kind)
				{
					case HandleKind.TypeDefinition:
						var definition = _reader.GetTypeDefinition((TypeDefinitionHandle)handle);
						return Join(definition.Namespace, definition.Name);
					case HandleKind.TypeReference:
						var reference = _reader.GetTypeReference((TypeReferenceHandle)handle);
						return Join(reference.Namespace, reference.Name);
					case HandleKind.TypeSpecification:
						var signature = _reader.GetBlobReader(_reader.GetTypeSpecification((TypeSpecificationHandle)handle).Signature);
						if (signature.ReadSignatureTypeCode() != SignatureTypeCode.GenericTypeInstance)
							return null;
						signature.ReadSignatureTypeCode();
						return NameOf(signature.ReadTypeHandle());
					default:
						return null;
				}
			}

			private string Join(StringHandle ns, StringHandle name) =>
				ns.IsNil || _reader.GetString(ns).Length == 0 ? _reader.GetString(name) : _reader.GetString(ns) + "." + _reader.GetString(name);
		}
	}
}
