// Stand-in for Rewired.Integration.UnityUI (Rewired input plug-in): the UI input module; sends the Submit action to the selected UI object.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public string submitButton = "Submit";

        void Update()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.currentSelectedGameObject == null)
            {
                return;
            }
            if (ReInput.players.GetPlayer(0).GetButtonDown(submitButton) || ReInput.players.GetPlayer(1).GetButtonDown(submitButton)
                || ReInput.players.SystemPlayer.GetButtonDown(submitButton))
            {
                ExecuteEvents.Execute(system.currentSelectedGameObject, new BaseEventData(system), ExecuteEvents.submitHandler);
            }
        }
    }
}
