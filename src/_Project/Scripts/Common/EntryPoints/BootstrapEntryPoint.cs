/*
 * Persistent first-scene object that hides and confines the cursor, sets the outline strength and
 * loads scene 1. It then turns a held Escape key into a countdown shown as >>>, >> and >. When the
 * countdown runs out, scene 2 returns to scene 1 and any other scene quits the application.
 */
using Cysharp.Threading.Tasks;
using SmnStyleHardline.Core;
using TMPro;
using TMPEffects.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace _Project.Scripts.Common.EntryPoints
{
    public class BootstrapEntryPoint : MonoBehaviour
    { 
        /// <summary>
        /// _esc starts at 2 and drops by one per second while Escape is held. Once released, it
        /// refills four times faster, so going from 0 back to 2 takes half a second. After just
        /// over two seconds held, it falls below 0 and triggers the action.
        /// </summary>
        public TextMeshProUGUI escText; float _esc = 2;
        public static BootstrapEntryPoint Instance { get; private set; }
        void Start()
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
            Instance = this;
            DontDestroyOnLoad(this);
            SSHStyleManager.API.Outline.SetColorOutlineStrength(3f);
            SceneManager.LoadScene(1);
        }
        bool waitDel;
        async void Update()
        {
            
            if (Input.GetKey(KeyCode.Escape))
                _esc-=Time.deltaTime;
            else if (_esc<2)
                _esc+=Time.deltaTime*4;

            if (_esc<2&&escText.text!=">>>")
            {
                escText.text=">>>";
                escText.GetComponent<TMPWriter>().enabled = false;
            }
            if (_esc<1.65f && escText.text!=">>")
            {
                escText.text=">>";
            } 
            // waitDel stops repeated triggers during the 200 ms await, because Update keeps
            // running every frame while this async call is suspended.
            if (_esc<0f && escText.text!=">" && !waitDel)
            {
                if (SceneManager.GetActiveScene().buildIndex==2)
                {
                    escText.text=">";
                    waitDel=true;
                    await UniTask.Delay(200);
                    SceneManager.LoadScene(1);
                    waitDel = false;
                    escText.text="";
                    _esc = 2;
                    return;
                }
                escText.text=">";
                waitDel=true;
                await UniTask.Delay(200);
                Application.Quit();
                escText.text="<<";
                
            }
            if (_esc>=2 && escText.text!="")
            {
                escText.text="";
                escText.GetComponent<TMPWriter>().enabled=true;
            }
        }
    }
}
