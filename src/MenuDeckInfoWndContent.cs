/// <summary>
/// The deck info popup ("deckInfoMenu", MenuDeckInfoWndContext): the deck's name and the count of
/// the editor's working cards. Its rename button asks a new name through the keyboard; a name
/// entered goes to onDeckNameChanged (the deck editor applies it), an empty one changes nothing.
/// </summary>
public class MenuDeckInfoWndContent : MenuWindowContent
{
    public Gfx2DMesh_Text deckName;
    public Gfx2DMesh_Text cardsCountText;
    public FakeInputField nameField;

    public override void OnOpen()
    {
        base.OnOpen();
        MenuDeckInfoWndContext context = GetContext<MenuDeckInfoWndContext>();
        deckName.SetText(context.deckItem.deckName);
        cardsCountText.SetText(context.tempDeckCards.Count.ToString());
    }

    public void OnRenameBtnPressed()
    {
        nameField.ShowKeyboard(GetContext<MenuDeckInfoWndContext>().deckItem.deckName, OnNameEntered);
    }

    private void OnNameEntered(string name)
    {
        string trimmed = (name == null) ? string.Empty : name.Trim();
        if (trimmed.Length == 0)
        {
            return;
        }
        deckName.SetText(trimmed);
        GetContext<MenuDeckInfoWndContext>().onDeckNameChanged.Invoke(trimmed);
    }
}
