/*
 * Declares one catalogue entry for an instrument model. Init fills it from its parent maker, a
 * tokenizer factory, an XML catalogue node and a model directory. Every other member is a getter
 * only, so Init is the interface's one way to set them. AddIn and the tokenizer are typed object,
 * so the interface names no add-in type.
 */
using System;
using System.Drawing;
using System.Xml;

namespace UI.Interfaces.Settings.Instruments
{
    /// <summary>
    /// One instrument model of the catalogue and the add-in that drives it
    /// (UI.BusinessLogic.Models.InstrumentAddInInfo).
    /// </summary>
    public interface IInstrumentAddInInfo
    {
        IInstrumentOem Parent { get; }
        object AddIn { get; }
        string AddInAssemblyName { get; }
        string AddInVersion { get; }
        string ModelIdEx { get; }
        string ModelId { get; }
        bool ShowInList { get; }
        string ListFile { get; }
        string ListFileId { get; }
        string Name { get; }
        string Description { get; }
        InstType Category { get; }
        string UncertaintyProfile { get; }
        string ImageFile { get; }
        Image MyImage { get; }
        string Logo { get; }
        void Init(IInstrumentOem par, Func<object> tokenizer, XmlNode namedInstrument, string modelDir);
    }
}
