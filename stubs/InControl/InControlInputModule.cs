// Stand-in for InControl's InControlInputModule: the UI input module of the EventSystem, holding the actions that drive the UI (plain, like the EventSystem).
using UnityEngine.EventSystems;

namespace InControl
{
    public class InControlInputModule : BaseInputModule
    {
        public PlayerAction SubmitAction { get; set; }
        public PlayerAction CancelAction { get; set; }
        public PlayerTwoAxisAction MoveAction { get; set; }
    }
}
