/*
 * Declares how data fields in drawing text boxes are registered, listed, refreshed and removed,
 * and how legacy RTF is brought into the current form. Fields take two shapes: the live
 * IRtbCustomField, and the ISerializableRtbCustomField that a project file keeps. The wrap methods
 * turn a key, description and value, or a serializable field, into a registered live field.
 */
using System;
using System.Collections.Generic;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.Interfaces.Reports
{
    /// <summary>
    /// Reads and rewrites the data fields held in drawing text boxes
    /// (UI.Reporting.Wpf.Helpers.GarsaliaRichTextBoxHelper).
    /// </summary>
    public interface IGarsaliaRichTextBoxHelper
    {
        List<IRtbCustomField> GetAllCustomFields(IFacade facade);
        void RegisterCustomField(ISerializableRtbCustomField field);
        void RegisterCustomField(IRtbCustomField field);
        /// <summary>
        /// The result is a list of commands, which the caller runs to register the new fields found
        /// in the text box.
        /// </summary>
        List<ICommandBase> ParseAndRegisterNewCustomFields(IFacade facade, ITextBoxAnnotationVm tb);
        void UpdateField(ITextBoxAnnotationVm tb, Type toUpdate);
        /// <summary>
        /// Besides the bool, the resulting rich text is handed back through text.
        /// </summary>
        bool UpdateField(ITextBoxAnnotationVm tb, IRtbCustomField field, out string text);
        void UpdateAllCustomFieldsInLegacyFile(ITextBoxAnnotationVm tb, List<IRtbCustomField> values);
        bool RemoveField(ITextBoxAnnotationVm tb, IRtbCustomField field, out string text);
        IRtbCustomField WrapAndRegisterCustomField(string key, string description, string value);
        IRtbCustomField WrapAndRegisterSerializableCustomField(ISerializableRtbCustomField toAdd);
        List<ISerializableRtbCustomField> GetDistinctFieldsAsSerializable(string textSource);
        string ParseLegacyRtfIntoCurrentRtf(string old);
    }
}
