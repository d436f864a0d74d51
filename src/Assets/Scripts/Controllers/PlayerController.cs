/*
 * Turns one player's InControl input into game commands. Init builds the action set, picks the
 * gamepad and listens for new devices, and it must run before Update. Each frame with input on and
 * no pause, the movement state goes out first, then press, hold and release commands through
 * OnUpdateState, and the pause action raises PauseEvent. Player 1 also has keyboard keys, which
 * RemapKey can change while keeping mappedKeys and the bindings in step.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public class PlayerController : MonoBehaviour
{
    public OnUpdatePlayerStateEvent OnUpdateState;
    public OnGameEvent OnGameEvent;

    public bool isPlayer2 = false;
    public bool InputActivated = false;     // Coupé pendant le hurt, la mort, les portes et les chargements
    public bool PauseActivated = false;

    //Boutons de la manette par défaut
    private static readonly Dictionary<ReMapKey, InputControlType> DEFAULT_CONTROLS = new Dictionary<ReMapKey, InputControlType>()
    {
        { ReMapKey.Power_Up_1, InputControlType.DPadLeft },
        { ReMapKey.Power_Up_2, InputControlType.DPadUp },
        { ReMapKey.Power_Up_3, InputControlType.DPadRight },
        { ReMapKey.Run, InputControlType.Action3 },
        { ReMapKey.PowerJump, InputControlType.Action2 },
        { ReMapKey.Fire, InputControlType.RightTrigger },
        { ReMapKey.Interact, InputControlType.Action4 },
        { ReMapKey.PowerSeed, InputControlType.LeftTrigger },
        { ReMapKey.Jump_Plane_Down, InputControlType.Action1 },
        { ReMapKey.Left, InputControlType.LeftStickLeft },
        { ReMapKey.Right, InputControlType.LeftStickRight },
        { ReMapKey.Down, InputControlType.LeftStickDown }
    };

    //Touches du clavier par défaut (joueur 1 seulement, le joueur 2 joue sur sa manette)
    private static readonly Dictionary<ReMapKey, Key> DEFAULT_KEYS = new Dictionary<ReMapKey, Key>()
    {
        { ReMapKey.Power_Up_1, Key.Key1 },
        { ReMapKey.Power_Up_2, Key.Key2 },
        { ReMapKey.Power_Up_3, Key.Key3 },
        { ReMapKey.Run, Key.LeftShift },
        { ReMapKey.PowerJump, Key.C },
        { ReMapKey.Fire, Key.X },
        { ReMapKey.Interact, Key.R },
        { ReMapKey.PowerSeed, Key.V },
        { ReMapKey.Jump_Plane_Down, Key.Space },
        { ReMapKey.Left, Key.LeftArrow },
        { ReMapKey.Right, Key.RightArrow },
        { ReMapKey.Down, Key.DownArrow }
    };

    /// <summary>
    /// The order here gives the index sent with each power-up command: Power_Up_1 is 0 and
    /// Power_Up_3 is 2.
    /// </summary>
    private static readonly ReMapKey[] POWER_UP_SLOTS = new ReMapKey[] { ReMapKey.Power_Up_1, ReMapKey.Power_Up_2, ReMapKey.Power_Up_3 };

    private PlayerActions playerActions;
    /// <summary>
    /// Holds the current keyboard combo per action. It stays empty for player 2, who has no
    /// keyboard, so RemapKey always returns false for that player.
    /// </summary>
    private Dictionary<ReMapKey, KeyCombo> mappedKeys = new Dictionary<ReMapKey, KeyCombo>();

    public void Init()
    {
        playerActions = new PlayerActions(!isPlayer2);

        mappedKeys.Clear();
        if (!isPlayer2)
        {
            foreach (ReMapKey key in DEFAULT_KEYS.Keys)
            {
                mappedKeys.Add(key, new KeyCombo(DEFAULT_KEYS[key]));
            }
        }

        UpdateDevice();
        InputManager.OnDeviceAttached += DeviceAttached;
    }

    void DeviceAttached(InputDevice device)
    {
        UpdateDevice();
    }

    //Joueur 1 sur la 1ere manette, joueur 2 sur la 2eme
    void UpdateDevice()
    {
        // Example: with one gamepad, player 1 gets Devices[0] and player 2 (index 1) gets
        // InputDevice.Null.
        int indexDevice = isPlayer2 ? 1 : 0;
        playerActions.Device = InputManager.Devices.Count > indexDevice ? InputManager.Devices[indexDevice] : InputDevice.Null;
    }

    void Update()
    {
        if (InputActivated && !PauseActivated)
        {
            GetInputAndUpdateCanDo();
            SendInputCommands();
        }

        // Pause is still read while paused, so the pause button raises PauseEvent both in and out
        // of pause. With input cut and no pause, the button is ignored.
        if ((InputActivated || PauseActivated) && playerActions.pause.WasPressed)
        {
            OnGameEvent(GameEvent.PauseEvent);
        }
    }

    public void GetInputAndUpdateCanDo()
    {
        float axisHorizontal = playerActions.moveHori.Value;
        // Down's value runs from 0 to 1 and is negated, so holding down gives a vertical axis of
        // -1 and no input gives 0. No up action exists.
        float axisVertical = -playerActions.remapActions[ReMapKey.Down].Value;
        bool flyingInput = playerActions.remapActions[ReMapKey.Jump_Plane_Down].IsPressed;
        bool runInput = playerActions.remapActions[ReMapKey.Run].IsPressed;

        SendCommand(CmdPlayer.Update_CandDoState, axisHorizontal, axisVertical, flyingInput, runInput);
    }

    void SendInputCommands()
    {
        //Sauter / descendre d'une plateforme ; maintenu en l'air : planer
        PlayerAction jump = playerActions.remapActions[ReMapKey.Jump_Plane_Down];
        // On the press frame JumpDetect goes out before Jump. Glide is also sent that same frame,
        // because IsPressed is already true.
        if (jump.WasPressed)
        {
            SendCommand(CmdPlayer.JumpDetect);
        }
        SendCommands(jump, CmdPlayer.Jump, CmdPlayer.Glide, null);

        //Tir ; maintenu : concentration de la power attack, relaché : tir concentré
        SendCommands(playerActions.remapActions[ReMapKey.Fire], CmdPlayer.Attack, CmdPlayer.AttackPress, CmdPlayer.AttackUp);
        SendCommands(playerActions.remapActions[ReMapKey.PowerJump], CmdPlayer.PowerJumpDown, null, CmdPlayer.PowerJumpUp);
        SendCommands(playerActions.remapActions[ReMapKey.PowerSeed], CmdPlayer.PowerPlantDown, null, CmdPlayer.PowerPlantUp);
        SendCommands(playerActions.remapActions[ReMapKey.Interact], CmdPlayer.OnInputInteract, null, null);

        //Power up : appuyer pour utiliser, maintenir pour défausser
        for (int indexSlot = 0; indexSlot < POWER_UP_SLOTS.Length; indexSlot++)
        {
            // Each slot passes its index as the extra argument. Pressing Power_Up_2 sends
            // PowerUpDown with 1, then PowerUpIsPressed with 1 every held frame, then PowerUpUp
            // with 1.
            SendCommands(playerActions.remapActions[POWER_UP_SLOTS[indexSlot]], CmdPlayer.PowerUpDown, CmdPlayer.PowerUpIsPressed, CmdPlayer.PowerUpUp, indexSlot);
        }
    }

    //La commande de l'appui, du maintien et du relachement d'une action
    void SendCommands(PlayerAction action, CmdPlayer? pressed, CmdPlayer? held, CmdPlayer? released, params object[] args)
    {
        // The three checks are independent, so a press frame sends both the pressed and held
        // commands. A null command skips that phase.
        if (pressed.HasValue && action.WasPressed)
        {
            SendCommand(pressed.Value, args);
        }
        if (held.HasValue && action.IsPressed)
        {
            SendCommand(held.Value, args);
        }
        if (released.HasValue && action.WasReleased)
        {
            SendCommand(released.Value, args);
        }
    }

    //Le PlayerManager coupe OnUpdateState pendant le hurt
    void SendCommand(CmdPlayer cmdPlayer, params object[] args)
    {
        if (OnUpdateState != null)
        {
            OnUpdateState(cmdPlayer, args);
        }
    }

    #region ReMap
    /// <summary>
    /// Parses text such as "LeftShift + C" into a key combo and binds it to keyToMap. It returns
    /// false with nothing changed if any part is unknown or Escape, or if the action has no
    /// keyboard mapping.
    /// </summary>
    public bool RemapKey(ReMapKey keyToMap, string keyCombo)
    {
        if (!mappedKeys.ContainsKey(keyToMap))
        {
            return false;
        }

        List<Key> keys = new List<Key>();
        foreach (string keyName in keyCombo.Split('+'))
        {
            Key key = HelperGO.GetEnumFromString<Key>(keyName.Replace(" ", string.Empty));
            //Echap reste la pause
            if (key == Key.None || key == Key.Escape)
            {
                return false;
            }
            keys.Add(key);
        }
        KeyCombo newCombo = new KeyCombo(keys.ToArray());
        KeyCombo previousCombo = mappedKeys[keyToMap];

        //Touche déjà prise par une autre action : on échange
        foreach (ReMapKey otherKey in new List<ReMapKey>(mappedKeys.Keys))
        {
            // Example: mapping Fire to C while PowerJump holds C gives PowerJump Fire's old X, so
            // the two actions swap keys.
            if (otherKey != keyToMap && mappedKeys[otherKey] == newCombo)
            {
                SetMappedKey(otherKey, previousCombo);
            }
        }
        SetMappedKey(keyToMap, newCombo);
        return true;
    }

    void SetMappedKey(ReMapKey key, KeyCombo keyCombo)
    {
        PlayerAction action = playerActions.remapActions[key];
        // Only the keyboard binding is swapped, and the gamepad default stays. The binding removed
        // is rebuilt from mappedKeys, so mappedKeys must match the action's current keyboard
        // binding.
        action.RemoveBinding(new KeyBindingSource(mappedKeys[key]));
        action.AddBinding(new KeyBindingSource(keyCombo));
        mappedKeys[key] = keyCombo;
    }

    public Dictionary<ReMapKey, string> GetAllKeyMappedByAction()
    {
        Dictionary<ReMapKey, string> mappedKeyDico = new Dictionary<ReMapKey, string>();
        foreach (ReMapKey key in mappedKeys.Keys)
        {
            mappedKeyDico.Add(key, mappedKeys[key].ToString());
        }
        return mappedKeyDico;
    }

    public void SetToDefaultMapping()
    {
        // Reset returns every action to its default gamepad and keyboard bindings. mappedKeys is
        // then set back to the default keys to match.
        playerActions.Reset();
        foreach (ReMapKey key in new List<ReMapKey>(mappedKeys.Keys))
        {
            mappedKeys[key] = new KeyCombo(DEFAULT_KEYS[key]);
        }
    }
    #endregion

    //Actions du joueur en jeu, construites comme MenuPlayerActions pour les menus
    class PlayerActions : PlayerActionSet
    {
        /// <summary>
        /// Holds one action per key of DEFAULT_CONTROLS. Bind and SetToDefaultMapping look each key
        /// up in DEFAULT_KEYS, so both tables must list the same keys.
        /// </summary>
        public Dictionary<ReMapKey, PlayerAction> remapActions = new Dictionary<ReMapKey, PlayerAction>();
        public PlayerOneAxisAction moveHori;
        public PlayerAction pause;

        private bool isPlayerOne = true;

        public PlayerActions(bool isPlayerOne)
        {
            foreach (ReMapKey key in DEFAULT_CONTROLS.Keys)
            {
                remapActions.Add(key, CreatePlayerAction(key.ToString()));
            }
            moveHori = CreateOneAxisPlayerAction(remapActions[ReMapKey.Left], remapActions[ReMapKey.Right]);
            pause = CreatePlayerAction("Pause");

            this.isPlayerOne = isPlayerOne;

            // Bind must come after isPlayerOne is set, since that flag decides whether keyboard
            // bindings are added.
            Bind();
        }

        public void Bind()
        {
            foreach (ReMapKey key in remapActions.Keys)
            {
                remapActions[key].AddDefaultBinding(DEFAULT_CONTROLS[key]);
            }
            // Pause uses the gamepad's Command button, plus Escape for player 1, and RemapKey
            // never lets another action take Escape.
            pause.AddDefaultBinding(InputControlType.Command);

            if (isPlayerOne)
            {
                foreach (ReMapKey key in remapActions.Keys)
                {
                    remapActions[key].AddDefaultBinding(DEFAULT_KEYS[key]);
                }
                pause.AddDefaultBinding(Key.Escape);
            }
        }
    }
}
