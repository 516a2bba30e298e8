/*
 * Converts between stored RTF annotation text and Telerik rich-text documents holding the
 * program's fields: page, page total, date, time, user name, length units, angle units and
 * user-defined custom fields. The static constructor registers the built-in field names once, and
 * each method below follows the same pattern. It imports the RTF with one shared provider, walks
 * every FieldRangeStart, changes or collects the matching fields, then exports the document again.
 * Custom fields reach the factory by name through the register and wrap methods, so later imports
 * can rebuild them. The legacy methods turn old plain-text placeholders into real fields before
 * the rest of the code works on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Composition;
using System.Linq;

using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Reporting.Wpf.ViewModels;

using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Fields;
using Telerik.Windows.Documents.TextSearch;
using Telerik.Windows.Documents.UI.Extensibility;

namespace UI.Reporting.Wpf.Helpers
{
   /// <summary>
   /// Exported as one shared instance. All real state lives in the static field factory and update
   /// manager, so every instance would behave the same anyway.
   /// </summary>
   [Export(typeof(IGarsaliaRichTextBoxHelper))]
   [Shared]
   public class GarsaliaRichTextBoxHelper : IGarsaliaRichTextBoxHelper
   {
      #region construction

      /// <summary>
      /// One provider is used for every import and export in this class. All documents are
      /// therefore read and written with the same settings.
      /// </summary>
      private static readonly RtfFormatProvider RtfFormatter = new RtfFormatProvider();

      /// <summary>
      /// Runs once, before the class is first used, so field names are known to the factory before
      /// any RTF containing them is imported. The page and unit fields are built with a delegate
      /// returning "#". UpdateField later refreshes them with the annotation's real strings.
      /// </summary>
      static GarsaliaRichTextBoxHelper()
      {
         CodeBasedFieldFactory.RegisterFieldType( "Page", () => new RtbPageField( () => "#" ) );
         CodeBasedFieldFactory.RegisterFieldType( "PageTotal", () => new RtbPageTotalField( () => "#" ) );
         CodeBasedFieldFactory.RegisterFieldType( "Date", () => new RtbDateField() );
         CodeBasedFieldFactory.RegisterFieldType( "Time", () => new RtbTimeField() );
         CodeBasedFieldFactory.RegisterFieldType( "Username", () => new RtbUsernameField() );
         CodeBasedFieldFactory.RegisterFieldType( "LengthUnits", () => new RtbLengthUnitsField( () => "#" ) );
         CodeBasedFieldFactory.RegisterFieldType( "AngleUnits", () => new RtbAngleUnitsField( () => "#" ) );

         // Every field type this class uses, including custom user fields, gets the same update
         // priority of -1000.
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbPageField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbPageTotalField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbDateField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbTimeField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbUsernameField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbAngleUnitsField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbLengthUnitsField ), new FieldTypeUpdateInfo { Priority = -1000 } );
         FieldsUpdateManager.RegisterFieldUpdateInfo( typeof( RtbCustomUserField ), new FieldTypeUpdateInfo { Priority = -1000 } );

         // Limits the composition catalog to the RTF and plain-text providers, rather than
         // discovering providers from loaded assemblies.
         RadCompositionInitializer.Catalog = new TypeCatalog(
            typeof( RtfFormatProvider ),
            typeof( TxtFormatProvider ) );
      }

      #endregion

      #region Helper methods

      /// <summary>
      /// Merges the CustomFields of each DataFieldsToyViewModel in the facade; other view models
      /// are skipped. Duplicates across view models are kept, and no data-field view model yields
      /// an empty list.
      /// </summary>
      public List<IRtbCustomField> GetAllCustomFields( IFacade facade )
      {
         var allDataFields = facade.AllToyViewModels.OfType<DataFieldsToyViewModel>();
         var all = new List<IRtbCustomField>();
         foreach ( var dataFieldsToyViewModel in allDataFields )
         {
            all.AddRange( dataFieldsToyViewModel.CustomFields );
         }

         return all;
      }

      /// <summary>
      /// A null field or null key is ignored. The factory lambda captures the field object and
      /// reads Description and SavedValue each time a field is created. Later changes to that
      /// object therefore show up in newly imported documents.
      /// </summary>
      public void RegisterCustomField( ISerializableRtbCustomField field )
      {
         if ( field?.Key == null )
            return;

         CodeBasedFieldFactory.RegisterFieldType(
            field.Key,
            () => new RtbCustomUserField
            {
               FieldDescription = field.Description,
               FieldKey = field.Key,
               Value = field.SavedValue
            } );
      }

      /// <summary>
      /// Same as the overload above but keyed by FieldTypeName and reading the live Value. It
      /// re-registers an existing name with a new factory.
      /// </summary>
      public void RegisterCustomField( IRtbCustomField field )
      {
         if ( field?.FieldTypeName == null )
            return;

         CodeBasedFieldFactory.RegisterFieldType(
            field.FieldTypeName,
            () => new RtbCustomUserField
            {
               FieldDescription = field.Description,
               FieldKey = field.FieldTypeName,
               Value = field.Value
            } );
      }


      /// <summary>
      /// Returns commands that add custom fields found in the annotation's RTF but absent from the
      /// facade. The commands are not executed here, so the caller decides when the facade changes.
      /// The factory registration, however, happens immediately.
      /// </summary>
      public List<ICommandBase> ParseAndRegisterNewCustomFields( IFacade facade, ITextBoxAnnotationVm tb )
      {
         if ( tb == null || tb.TextSource == null )
            return new List<ICommandBase>();

         var updated = new List<ICommandBase>();
         var rad = RtfFormatter.Import( tb.TextSource );
         var editorTemp = new RadDocumentEditor( rad );

         // The facade's type names are read once, at the first custom field: the commands that
         // would add a field have not run during this loop, so they cannot change. Each type name
         // given a command joins them, so a field that appears twice yields one command.
         HashSet<string> knownTypeNames = null;
         foreach ( var t in editorTemp.Document.EnumerateChildrenOfType<FieldRangeStart>() )
         {
            var field = t.Field;
            // Built-in fields are skipped; only user-defined fields can be new to the facade.
            if ( !( field is RtbCustomUserField custField ) )
               continue;
            if ( knownTypeNames == null )
               knownTypeNames = new HashSet<string>( GetAllCustomFields( facade ).Cast<RtbCustomUserField>().Select( f => f.FieldTypeName ) );
            if ( knownTypeNames.Add( custField.FieldTypeName ) )
            {
               // A separate field instance is given to the command, so the document's field object
               // is not shared with the facade.
               var rtbCustomUserField = new RtbCustomUserField
               {
                  FieldKey = t.Field.FieldTypeName,
                  FieldDescription = custField.FieldDescription,
                  Value = custField.Value
               };
               CodeBasedFieldFactory.RegisterFieldType(
                  t.Field.FieldTypeName,
                  () => new RtbCustomUserField
                  {
                     FieldDescription = custField.Description,
                     FieldKey = custField.FieldKey,
                     Value = custField.Value
                  } );
               AddDataFieldCommand com = new AddDataFieldCommand( facade, rtbCustomUserField, false );

               updated.Add( com );
            }
         }

         return updated;
      }

      /// <summary>
      /// Ensure annotation Rtf has proper strings
      /// </summary>
      public void UpdateField( ITextBoxAnnotationVm tb, Type toUpdate )
      {
         //do nothing if the string source is null
         if ( tb == null || tb.TextSource == null )
            return;
         // Refreshes fields in place and writes the exported RTF back to tb.TextSource. A null
         // annotation or text leaves everything untouched.
         var rad = RtfFormatter.Import( tb.TextSource );
         var editor = new RadDocumentEditor( rad );

         var children = editor.Document.EnumerateChildrenOfType<FieldRangeStart>();
         foreach ( var t in children )
         {
            var rtbField = t.Field as RtbField;

            // Custom user fields are never refreshed here; their values change only through the
            // custom-field overload.
            if ( rtbField != null && rtbField is RtbCustomUserField == false )
            {
               // Date, time and user name take no annotation string, and the two unit fields
               // always use the annotation's strings. All five are refreshed on every call
               // whatever toUpdate is.
               if ( rtbField is RtbDateField || rtbField is RtbTimeField || rtbField is RtbUsernameField )
               {
                  rtbField.Refresh( editor );
               }
               else if ( rtbField is RtbLengthUnitsField )
               {
                  rtbField.Refresh( editor, () => tb.LengthUnitsString );
               }
               else if ( rtbField is RtbAngleUnitsField )
               {
                  rtbField.Refresh( editor, () => tb.AngleUnitsString );
               }
               else if ( rtbField.GetType() == toUpdate )
               {
                  if ( rtbField is RtbPageTotalField )
                     rtbField.Refresh( editor, () => tb.PageTotalString );
                  if ( rtbField is RtbPageField )
                     rtbField.Refresh( editor, () => tb.PageString );
               }
            }
         }

         tb.TextSource = RtfFormatter.Export( rad );
      }

      /// <summary>
      /// Unlike the overload above, this returns the exported RTF through text and does not assign
      /// it to tb. The result is true only if at least one field with the same type name was found.
      /// field must be non-null once tb has text.
      /// </summary>
      public bool UpdateField( ITextBoxAnnotationVm tb, IRtbCustomField field, out string text )
      {
         if ( tb == null || tb.TextSource == null )
         {
            text = null;
            return false;
         }

         var rad = RtfFormatter.Import( tb.TextSource );
         var editor = new RadDocumentEditor( rad );

         var children = editor.Document.EnumerateChildrenOfType<FieldRangeStart>();
         bool wasUpdated = false;

         foreach ( var t in children )
         {
            if ( t.Field is RtbCustomUserField tField && t.Field.FieldTypeName == field.FieldTypeName )
            {
               wasUpdated = true;
               // The value is set on the document's own field object before UpdateField, so the
               // re-rendered result shows the new value.
               tField.Value = field.Value;
               editor.UpdateField( t );
            }
         }

         text = RtfFormatter.Export( rad );
         return wasUpdated;
      }


      public void UpdateAllCustomFieldsInLegacyFile( ITextBoxAnnotationVm tb, List<IRtbCustomField> values )
      {
         // "{}" counts as empty text and is cleared to null, which the check below then treats
         // like no text at all.
         if ( tb?.TextSource == "{}" )
            tb.TextSource = null;
         //do nothing if the string source is null
         if ( tb == null || tb.TextSource == null || values.Any() == false )
            return;
         var rad = RtfFormatter.Import( tb.TextSource );
         var editor = new RadDocumentEditor( rad );

         var children = editor.Document.EnumerateChildrenOfType<FieldRangeStart>();
         foreach ( var t in children )
         {
            if ( t.Field is RtbCustomUserField )
            {
               // Matches by type name, first match wins. Entries that are not RtbCustomUserField
               // give null and are ignored.
               var childVal = values.FirstOrDefault( f => f.FieldTypeName == t.Field.FieldTypeName ) as RtbCustomUserField;
               if ( childVal != null )
               {
                  var tField = (RtbCustomUserField) t.Field;
                  // Both description and value are copied from the supplied list before the field
                  // is re-rendered.
                  tField.FieldDescription = childVal.Description;
                  tField.Value = childVal.Value;
                  editor.UpdateField( t );
               }
            }
         }

         // The annotation is rewritten even when no field matched.
         tb.TextSource = RtfFormatter.Export( rad );
      }


      public bool RemoveField( ITextBoxAnnotationVm tb, IRtbCustomField field, out string text )
      {
         if ( tb == null || tb.TextSource == null )
         {
            text = null;
            return false;
         }

         var rad = RtfFormatter.Import( tb.TextSource );
         var editor = new RadDocumentEditor( rad );

         // ToList takes a snapshot first, because deleting fields changes the document while the
         // loop runs.
         var children = editor.Document.EnumerateChildrenOfType<FieldRangeStart>().ToList();
         bool wasUpdated = false;

         foreach ( var t in children )
         {
            if ( t.Field is RtbCustomUserField && t.Field.FieldTypeName == field.FieldTypeName )
            {
               wasUpdated = true;
               // The caret is placed at the field's start, and the two Delete(false) calls there
               // are how the loop removes each matching field. As in UpdateField, the RTF goes out
               // through text and tb is left unchanged.
               editor.Document.CaretPosition.MoveToStartOfDocumentElement( t );
               editor.Delete( false );
               editor.Delete( false );
            }
         }

         text = RtfFormatter.Export( rad );
         return wasUpdated;
      }

      /// <summary>
      /// A null key returns null and registers nothing. The factory lambda captures the parameters,
      /// so later fields get these exact values.
      /// </summary>
      public IRtbCustomField WrapAndRegisterCustomField( string key, string description, string value )
      {
         if ( key == null )
            return null;

         var toRet = new RtbCustomUserField
         {
            FieldKey = key,
            FieldDescription = description,
            Value = value
         };
         CodeBasedFieldFactory.RegisterFieldType( key,
            () => new RtbCustomUserField { FieldDescription = description, FieldKey = key, Value = value } );
         return toRet;
      }

      /// <summary>
      /// A null argument or key returns an empty field rather than null, and nothing is registered.
      /// </summary>
      public IRtbCustomField WrapAndRegisterSerializableCustomField( ISerializableRtbCustomField toAdd )
      {
         if ( toAdd?.Key == null )
            return new RtbCustomUserField();
         var toRet = new RtbCustomUserField
         {
            FieldDescription = toAdd.Description,
            FieldKey = toAdd.Key,
            Value = toAdd.SavedValue
         };
         CodeBasedFieldFactory.RegisterFieldType(
            toAdd.Key,
            () => new RtbCustomUserField
            {
               FieldDescription = toAdd.Description,
               FieldKey = toAdd.Key,
               Value = toAdd.SavedValue
            } );
         return toRet;
      }

      #endregion

      /// <summary>
      /// Lists each custom field once, in document order, keeping the first occurrence of a type
      /// name. Null text gives an empty list.
      /// </summary>
      public List<ISerializableRtbCustomField> GetDistinctFieldsAsSerializable( string textSource )
      {
         if ( textSource == null )
            return new List<ISerializableRtbCustomField>();

         var toRetList = new List<ISerializableRtbCustomField>();
         var rad = RtfFormatter.Import( textSource );
         var editorTemp = new RadDocumentEditor( rad );

         foreach ( var t in editorTemp.Document.EnumerateChildrenOfType<FieldRangeStart>() )
         {
            var field = t.Field;
            RtbCustomUserField custFiled = field as RtbCustomUserField;
            // Duplicates are found by scanning the keys already collected, so the cost grows with
            // the square of the field count.
            if ( custFiled != null && toRetList.Select( r => r.Key ).Contains( custFiled.FieldTypeName ) == false )
               toRetList.Add( new SerializableRtbCustomField( custFiled ) );
         }

         return toRetList;
      }

      /// <summary>
      /// In RTF, literal braces are escaped as \{ and \}. A legacy placeholder such as \{Date\}
      /// therefore appears as "{Date}" in the document text.
      /// </summary>
      public string ParseLegacyRtfIntoCurrentRtf( string old )
      {
         //parse for old style custom fields
         HashSet<string> currentStrings = new HashSet<string>();
         // For RTF text "a\{Date\}b", index lands on the backslash and end on the backslash of \}.
         // The substring starts at "{" and stops before "\", giving "{Date", and adding "}" makes
         // "{Date}". The next search starts from end, and an unmatched \{ ends the scan.
         var index = old.IndexOf( @"\{", StringComparison.Ordinal );
         if ( index != -1 )
         {
            while ( index != -1 )
            {
               var end = old.IndexOf( @"\}", index, StringComparison.Ordinal );
               var endEnd = end;
               if ( end == -1 )
                  break;
               var c = old.Substring( index + 1, end - index - 1 ) + @"}";
               // The set holds each placeholder once; FindAll below catches every occurrence of
               // it.
               currentStrings.Add( c );
               index = old.IndexOf( @"\{", endEnd, StringComparison.Ordinal );
            }
         }

         //we have something to parse
         if ( currentStrings.Any() )
         {
            var rad = RtfFormatter.Import( old );
            var editor = new RadDocumentEditor( rad );

            foreach ( var currentString in currentStrings )
            {
               // Each search result becomes the current selection, and InsertField puts a newly
               // built field in its place.
               editor.Document.Selection.Clear();
               var finder = new DocumentTextSearch( rad );
               var indexes = finder.FindAll( currentString );
               foreach ( var search in indexes )
               {
                  editor.Document.Selection.AddSelectionStart( search.StartPosition );
                  editor.Document.Selection.AddSelectionEnd( search.EndPosition );
                  editor.InsertField( GetFieldForType( currentString ) );
               }
            }

            old = RtfFormatter.Export( rad );
         }

         return old;
      }

      /// <summary>
      /// Turns "{Name}" into "Name", then maps the built-in names to their field types.
      /// </summary>
      private RtbField GetFieldForType( string incoming )
      {
         incoming = incoming.Replace( "{", "" );
         incoming = incoming.Replace( "}", "" );

         if ( incoming == "Page" )
            return new RtbPageField( () => "#" );
         if ( incoming == "PageTotal" )
            return new RtbPageTotalField( () => "#" );
         if ( incoming == "Date" )
            return new RtbDateField();
         if ( incoming == "Time" )
            return new RtbTimeField();
         if ( incoming == "Username" )
            return new RtbUsernameField();
         if ( incoming == "LengthUnits" )
            return new RtbLengthUnitsField( () => "#" );
         if ( incoming == "AngleUnits" )
            return new RtbAngleUnitsField( () => "#" );

         // Any other name is registered and returned as a custom field whose key and description
         // are both that name, with no value.
         CodeBasedFieldFactory.RegisterFieldType( incoming, () => new RtbCustomUserField { FieldDescription = incoming, FieldKey = incoming } );
         return new RtbCustomUserField { FieldKey = incoming, FieldDescription = incoming };
      }
   }
}
