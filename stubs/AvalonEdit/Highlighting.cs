// Stand-in for AvalonEdit's highlighting (ICSharpCode.AvalonEdit.Highlighting, .Xshd): loads an .xshd syntax
// definition's name and keywords. Nothing is coloured with it.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingDefinitionInvalidException : System.Exception
    {
        public HighlightingDefinitionInvalidException(string message) : base(message)
        {
        }
    }

    /// <summary>Definitions by name.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> _definitions = new Dictionary<string, IHighlightingDefinition>();

        /// <summary>
        /// Starts empty here, whereas AvalonEdit's instance already holds its built-in definitions.
        /// </summary>
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(IHighlightingDefinition definition) => _definitions[definition.Name] = definition;

        public IHighlightingDefinition GetDefinition(string name) =>
            name != null && _definitions.TryGetValue(name, out var definition) ? definition : null;
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private const string XshdNamespace = "http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008";

        /// <summary>Reads a SyntaxDefinition: its name and the words of its Keywords elements.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            // AvalonEdit builds colours, spans and rules from the whole file; this stub keeps only
            // the name and the Word texts and ignores the resolver.
            var root = XDocument.Load(reader).Root;
            if (root == null || root.Name != XName.Get("SyntaxDefinition", XshdNamespace))
                throw new HighlightingDefinitionInvalidException("Not an .xshd SyntaxDefinition.");
            var words = root.Descendants(XName.Get("Word", XshdNamespace)).Select(w => w.Value.Trim());
            return new XshdDefinition((string)root.Attribute("name"), new HashSet<string>(words));
        }

        private class XshdDefinition : IHighlightingDefinition
        {
            public XshdDefinition(string name, HashSet<string> keywords)
            {
                Name = name;
                Keywords = keywords;
            }

            public string Name { get; }
            public HashSet<string> Keywords { get; }
        }
    }
}
