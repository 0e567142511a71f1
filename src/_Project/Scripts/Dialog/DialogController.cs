using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Dialog
{
    public class DialogController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI message;
        public static DialogController Instance { get; private set; }
        
        private CanvasGroup _canvas;
        private int _shown;

        private void Start()
        {
            // Instance is set in Start, so callers in other Awake or Start methods may see null.
            Instance = this;
            _canvas = GetComponent<CanvasGroup>();
        }

        public async void ShowMessage(string text)
        {
            var shown = ++_shown;
            message.text = "";
            _canvas.DOFade(1f, duration: 0.4f).SetEase(Ease.OutExpo);
            message.text = text;
            // Shows the text for 200 ms per character. For example, 10 characters stay for 2 s. A
            // newer message takes over, so an earlier call neither fades nor clears it.
            await UniTask.Delay(text.Length*200);
            if (shown != _shown) return;
            await _canvas.DOFade(0f, duration: 0.4f).SetEase(Ease.OutExpo).AsyncWaitForCompletion();
            if (shown == _shown) message.text = "";
        }
    }
}
