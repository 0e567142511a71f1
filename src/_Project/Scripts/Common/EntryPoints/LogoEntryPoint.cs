/*
 * Runs the logo scene: shows the logo through LogoManager and waits for the start options check.
 * It then fades in a press counter and waits for four presses of Space or the left mouse button.
 * Finally it lowers the outline strength and loads scene 2.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using SmnStyleHardline.Core;
using TMPro;
using SmnStyleHardline.Utilities;
using _Project.Scripts.HUD;
using _Project.Scripts.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UIElements;

namespace _Project.Scripts.Common.EntryPoints
{
    public class LogoEntryPoint : MonoBehaviour
    {
        [SerializeField] private StartOptions startOptions;
        public TextMeshProUGUI xClick;

        async void Start()
        {
            await new LogoManager().ShowLogo();
            await startOptions.CheckOptions();

            // DOFade(0,0) makes the label transparent at once, so the one-second fade-in starts
            // from zero alpha.
            xClick.DOFade(0,0).OnComplete(()=>{xClick.DOFade(1,1).SetEase(Ease.OutExpo);});
            xClick.text = "(4x)";
            // Four presses are needed, and the label counts them down to (0x).
            await UniTask.WaitUntil(()=>Input.GetKeyDown(KeyCode.Space)||Input.GetKeyDown(KeyCode.Mouse0));
            xClick.text = "(3x)";
            await UniTask.WaitUntil(()=>Input.GetKeyDown(KeyCode.Space)||Input.GetKeyDown(KeyCode.Mouse0));
            xClick.text = "(2x)";
            await UniTask.WaitUntil(()=>Input.GetKeyDown(KeyCode.Space)||Input.GetKeyDown(KeyCode.Mouse0));
            xClick.text = "(1x)";
            await UniTask.WaitUntil(()=>Input.GetKeyDown(KeyCode.Space)||Input.GetKeyDown(KeyCode.Mouse0));
            xClick.text = "(0x)";
            // The outline strength drops from the 3 that BootstrapEntryPoint sets to .11 before
            // scene 2 loads.
            SSHStyleManager.API.Outline.SetColorOutlineStrength(.11f);
            SceneManager.LoadScene(2);
            
        }
    }
}
