/*
 * Round-trips strings through PythonShaper.FormatString. The literal it produces is executed by an
 * IronPython engine, and the result must equal the original text. The cases cover backslashes, a
 * trailing backslash and embedded double quotes.
 */
using IronPython.Hosting;
using UI.Scripting.Shapers;
using Xunit;

namespace Scripting.Tests
{
    public class PythonShaperTests
    {
        [Theory]
        [InlineData("Renamed")]
        [InlineData(@"C:\Scans\part.stp")]
        [InlineData(@"C:\Scans\")]
        [InlineData("Bore \"A\"")]
        public void AStringIsRecordedAsAPythonLiteralOfTheSameText(string text)
        {
            var literal = new PythonShaper().FormatString(text);

            Assert.Equal(text, Python.CreateEngine().Execute<string>(literal));
        }
    }
}
