// Stand-in for AvalonEdit: maps the editor's XAML namespace to the stand-in's CLR namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
