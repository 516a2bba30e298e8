/*
 * Describes one code completion entry: its text, content, description, priority and argument
 * index.
 */
namespace UI.Scripting.Interfaces
{
    public interface ICodeCompletionItem
    {
        string Text { get; set; }
        object Content { get; }
        object Description { get; set; }
        double Priority { get; }
        int ArgumentIndex { get; set; }
    }
}
