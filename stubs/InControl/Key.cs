// Stand-in for InControl's Key: the keyboard keys a KeyCombo or a key binding is made of.
namespace InControl
{
    public enum Key
    {
        None,
        Shift, Alt, Command, Control,
        LeftShift, LeftAlt, LeftCommand, LeftControl,
        RightShift, RightAlt, RightCommand, RightControl,
        Escape,
        Key1, Key2, Key3,
        C, F, R, V, X,
        Space,
        LeftArrow, UpArrow, RightArrow, DownArrow
    }
}
