using System.IO;
using System.Linq;
using System.Xml;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Each instrument the catalogue lists for these add-ins names an add-in the store finds, and its model is in
        /// the add-in's .lst file (named after the add-in, as the host derives it) under the ListFileID and ModelID.
        /// </summary>
        [Fact]
        public void Every_catalogued_Alrinor_instrument_has_its_addin_and_its_model()
        {
            // The host's InstrumentModels folder (the test runner shadow-copies assemblies, so not ModelingDirectory).
            var models = Path.Combine(Pipeline.Root, "InstrumentModels");
            var store = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(Pipeline.Root).Select(i => i.FullName).ToList();
            var catalogue = new XmlDocument();
            catalogue.Load(Path.Combine(models, "Instruments.xml"));
            var addIns = catalogue.SelectNodes("/Instruments/Manufacturer[@Name='Alrinor']/AddIn").Cast<XmlNode>().ToList();
            Assert.Equal(3, addIns.Count);
            foreach (var addIn in addIns)
            {
                var fullName = addIn.Attributes["Name"].InnerText;
                Assert.Contains(fullName, store);
                Assert.True(InstrumentModelFileParser.ImportLstFile(Path.Combine(models, fullName.Split('.').Last() + ".lst")));
                foreach (XmlNode instrument in addIn.ChildNodes.OfType<XmlElement>())
                {
                    Assert.Equal(instrument["ModelID"].InnerText, instrument["ListFileID"].InnerText);
                    Assert.Equal(4, InstrumentModelFileParser.Model[instrument["ListFileID"].InnerText].Models.Count);
                }
            }
        }
    }
}
