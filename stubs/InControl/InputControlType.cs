// Stand-in for InControl's InputControlType: the names of a controller's buttons, sticks and triggers.
namespace InControl
{
    public enum InputControlType
    {
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        DPadUp, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger,
        Action1, Action2, Action3, Action4,
        Command
    }
}
