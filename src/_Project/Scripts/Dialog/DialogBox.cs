/*
 * Shows this trigger's message in the shared dialog panel when the player enters it. The message
 * can be replaced through UpdateLocale.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace _Project.Scripts.Dialog
{
    public class DialogBox : MonoBehaviour
    {
        [SerializeField] private string message;

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            // A null message is replaced for good with a fallback before it is shown.
            if (message is null) message = "no message";
            DialogController.Instance.ShowMessage(message);
        }

        public void UpdateLocale(string newMessage)
        {
            message = newMessage;
        }
    }
}
