using System.Security.Cryptography;
using UnityEngine;

namespace _Project.Scripts.Dialog
{
    public class DialogBox : MonoBehaviour
    {
        [SerializeField] private string message;

        private void OnTriggerEnter(Collider other)
        {
            // An empty string is kept as is. Only null is replaced.
            if (message is null) message = "no message";
            // Any collider fires this, not only the player.
            DialogController.Instance.ShowMessage(message);
        }

        public void UpdateLocale(string newMessage)
        {
            message = newMessage;
        }
    }
}
