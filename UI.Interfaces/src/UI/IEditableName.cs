using UI.Interfaces.Data;

namespace UI.Interfaces.UI
{
    /// <summary>A view that edits a name in place: the rename action hands it the item; an edit in progress is accepted or cancelled.</summary>
    public interface IEditableName
    {
        ICubbyViewModel NameContext { set; }
        void AcceptOrCancelEdit();
    }
}
