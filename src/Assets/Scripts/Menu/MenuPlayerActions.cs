/*
 * Defines menu input on top of InControl's PlayerActionSet: seven button actions are created,
 * combined into horizontal, vertical and two-axis composites, then bound. Every instance gets
 * left-stick and face-button bindings, while keyboard keys are added only for the instance built
 * as player one.
 */
using InControl;


public class MenuPlayerActions : PlayerActionSet
{
	public PlayerAction left;
    public PlayerAction right;
    public PlayerOneAxisAction moveHori;
    public PlayerAction up;
    public PlayerAction down;
    public PlayerOneAxisAction moveVert;
    public PlayerTwoAxisAction move;
    public PlayerAction interact;
    public PlayerAction cancel;
    public PlayerAction validate;

    private bool isPlayerOne = true;

    public MenuPlayerActions(bool isPlayerOne)
    {
        interact = CreatePlayerAction("Interact");
        cancel = CreatePlayerAction("Cancel");
        validate = CreatePlayerAction("Validate");
        left = CreatePlayerAction("Move Left");
        right = CreatePlayerAction("Move Right");
        up = CreatePlayerAction("Move Up");
        down = CreatePlayerAction("Move Down");
        // Composites take the negative side first, so moveHori reads -1 for left and +1 for right,
        // and moveVert -1 for down and +1 for up.
        moveHori = CreateOneAxisPlayerAction(left, right);
        moveVert = CreateOneAxisPlayerAction(down, up);
        move = CreateTwoAxisPlayerAction(left, right, down, up);

        // Assigned before Bind runs because Bind reads it to decide whether to add keyboard keys.
        this.isPlayerOne = isPlayerOne;

        Bind();
    }

    public void Bind()
    {
        interact.AddDefaultBinding(InputControlType.Action4);
        cancel.AddDefaultBinding(InputControlType.Action2);
        validate.AddDefaultBinding(InputControlType.Action1);
        left.AddDefaultBinding(InputControlType.LeftStickLeft);
        right.AddDefaultBinding(InputControlType.LeftStickRight);
        up.AddDefaultBinding(InputControlType.LeftStickUp);
        down.AddDefaultBinding(InputControlType.LeftStickDown);

        if (isPlayerOne)
        {
            validate.AddDefaultBinding(Key.Space);
            interact.AddDefaultBinding(Key.R);
            cancel.AddDefaultBinding(Key.Escape);
            left.AddDefaultBinding(Key.LeftArrow);
            right.AddDefaultBinding(Key.RightArrow);
            up.AddDefaultBinding(Key.UpArrow);
            down.AddDefaultBinding(Key.DownArrow);
        }
    }
}
