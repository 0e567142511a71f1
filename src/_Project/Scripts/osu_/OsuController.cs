/*
 * Runs a rhythm mini-game level: RunGame plays the entry transitions, starts the level's music
 * through SoundManager, then polls once per frame until health runs out or the track reaches its
 * end. Update turns bass and snare pulses from OnBass and OnSnare into numbered hit objects under
 * hitsParent, while KickSlider and RegenSlider move the health value and can raise _fail. The
 * flags _run, _fail, _pass and _fill are shared between the async RunGame loop and Update, so
 * RunGame reacts to a change only on its next poll. The transition methods ramp two shader values
 * on the transition material and swap materials on this object's Image. StartTransition must run
 * before WaitRepeat, because it saves the material that WaitRepeat puts back.
 */
using System;
using _Project.Scripts.Managers;
using _Project.Scripts.osu_.Align;
using _Project.Scripts.osu_.Hit;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using EvolveGames;
using SmnStyleHardline.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace _Project.Scripts.osu_
{
    public class OsuController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, not Awake, so it stays null until this component's Start has run.
        /// </summary>
        public static OsuController Instance { get; private set; }

        [Header("General")] 
        [SerializeField, Space(5)]
        private float hitDelay = 1f;
        
        [SerializeField, Space(5)]
        private GameObject gameScreen;
        [SerializeField] 
        private RawImage transition;
        /// <summary>
        /// CanvasGroup on this same object, fetched in Start and faded to hide or show the game
        /// screen.
        /// </summary>
        private CanvasGroup _canvas;
        
        [SerializeField, Space(5)]
        private PlayerController player;
        [SerializeField]
        private GameObject cursorTrail;
        
        [SerializeField, Space(5)]
        private GameObject[] bassPrefabs;
        [Header("Bass"), SerializeField]
        private float bassTreshold = 0.7f;
        [SerializeField]
        private float bassDamping = 5f;
        
        [SerializeField]
        private GameObject[] snarePrefabs;
        [Header("Snare"), SerializeField]
        private float snareTreshold = 0.7f;
        /// <summary>
        /// Snare values above this pick the second snare prefab, which is rotated 45 degrees.
        /// </summary>
        [SerializeField]
        private float snareTailTreshold = 0.8f;
        [SerializeField]
        private float snareDamping = 5f;
        
        private float _bassValue = 0f;
        /// <summary>
        /// Holds whether _bassValue was above the threshold at the end of the last Update, so a hit
        /// spawns only on the rising edge.
        /// </summary>
        private bool _bassUsed = false;
        
        private float _snareValue = 0f;
        private bool _snareUsed = false;
        
        /// <summary>
        /// Counts down by deltaTime each frame, and a hit can spawn only once it is below zero. It
        /// starts at zero, so the first Update cannot spawn.
        /// </summary>
        private float _hitDelay = 0f;

        /// <summary>
        /// Number shown on the next hit; it wraps after _hitLimit and resets after a long gap.
        /// </summary>
        private int _hitCounts = 0;
        /// <summary>
        /// Set to 9 in Start and on every reset, so hit numbers run from 1 to 9.
        /// </summary>
        private int _hitLimit = 0;

        [SerializeField, Space(5)] 
        private HitPositioner positioner;
        
        [Header("Difficult")]
        
        [SerializeField]
        private bool disableImport = false;
        [SerializeField] 
        private GameObject import;
        [SerializeField]
        private bool disableBass = false;
        [SerializeField]
        private bool disableSnare = false;

        /// <summary>
        /// True from the end of EndTransition until a pass; it gates the pulses and the pass check.
        /// </summary>
        private bool _run = false;
        
        [Header("User")]
        [SerializeField]
        private Slider slider;

        [SerializeField]
        private Slider lenghtSlider;
        [SerializeField]
        private TextMeshProUGUI lenghtNowText;
        [SerializeField]
        private TextMeshProUGUI lenghtMaxText;
        
        [SerializeField]
        private Slider speedSlider;
        [SerializeField]
        private CanvasGroup user;
        [SerializeField, Space(5)]
        private RectTransform hitsParent;

        /// <summary>
        /// Health value that the slider tweens toward. KickSlider and RegenSlider clamp it to
        /// 0.001..1, and 0.001 is the failing floor.
        /// </summary>
        private float _slider = 0;
        /// <summary>
        /// While true, the next Update starts the refill tween; the tween clears it when it
        /// completes.
        /// </summary>
        private bool _fill = false;
        /// <summary>
        /// Keeps the refill tween from starting again while _fill stays true.
        /// </summary>
        private bool _fillCalled = false;

        /// <summary>
        /// Set by KickSlider when health reaches the floor; RunGame's loop handles it and clears
        /// it.
        /// </summary>
        private bool _fail = false;
        private bool _pass = false;

        public TextMeshProUGUI defeatText;
        public TextMeshProUGUI repeatText;

        public Image lvlImage;
        public Sprite[] lvlSprites;
        /// <summary>
        /// Material this object's Image had before StartTransition replaced it; WaitRepeat restores
        /// it.
        /// </summary>
        private Material _oldMat;

        private void Start()
        {
            Instance = this;
            
            // Both shader values start at 0 here, while OnDisable leaves them at 1.
            transition.material.SetFloat("_FadingFade", 0f);
            transition.material.SetFloat("_GaussianBlurFade", 0);

            _canvas = GetComponent<CanvasGroup>();
            _canvas.DOFade(0f, 0f);
            
            positioner.Initialize();

            // Hides the import object only when disableImport is set; otherwise its scene state is
            // left as it is.
            if (disableImport)
            {
                import.SetActive(!disableImport);
            }
            
            _hitLimit = 9;
            _hitCounts = 0;
            
            _slider = 0f;
            slider.value = _slider;
            _fill = false;
            
            lenghtSlider.value = 0f;
            speedSlider.value = 0.5f;
            
            repeatText.gameObject.SetActive(false);
        }

        public async UniTask RunGame(int level)
        {
            // level is 1-based, so level 1 shows lvlSprites[0].
            lvlImage.sprite = lvlSprites[level - 1];
            
            await StartTransition();
            
            _fill = true;
            
            SoundManager.Instance.MusicLoop.SetPauseAmb(true);
            SoundManager.Instance.OsuCase.StartLevel(level);

            // desc[1] is read as the track length and desc[0], in Update, as the playback
            // position, both passed to FormatTime as milliseconds.
            float[] desc = SoundManager.Instance.OsuCase.GetDesc();

            lenghtSlider.maxValue = desc[1];
            lenghtMaxText.text = FormatTime((int)desc[1]);
            
            lenghtSlider.value = 0;
            
            await EndTransition();
            
            // From here on, OnBass, OnSnare and the pass check in Update take effect.
            _run = true;

            // Polls the flags once per frame; the pass branch is the only way out.
            while (true)
            {
                // Fail path: stop the music, cover the screen, show the defeat text for two
                // seconds, then wait until the player charges the repeat prompt before the level
                // restarts.
                if (_fail)
                {
                    SoundManager.Instance.OsuCase.StopLevel();
                    
                    await WaitRepeat();

                    _hitLimit = 9;
                    _hitCounts = 0;
                        
                    slider.value = _slider;
                    _fill = false;
                    
                    lenghtSlider.value = 0f;
                    speedSlider.value = 0.5f;             
                    
                    defeatText.gameObject.SetActive(true);
                    
                    // The zero-duration tween snaps the scale at once, so its OnComplete can ease
                    // it back to 1 over a second.
                    defeatText.transform.DOScale(0.975f, 0f).OnComplete(() =>
                    {
                        defeatText.transform.DOScale(1f, 1f).SetEase(Ease.OutSine);
                    });
                    
                    await defeatText.DOFade(0f, 0f).AsyncWaitForCompletion();
                    defeatText.DOFade(1f, 1f).SetEase(Ease.OutSine);
                    
                    await UniTask.Delay(2000);
                    
                    await defeatText.DOFade(0f, 0.4f).SetEase(Ease.OutSine).AsyncWaitForCompletion();
                    
                    repeatText.gameObject.SetActive(true);
                    
                    repeatText.transform.DOScale(1.025f, 0f).OnComplete(() =>
                    {
                        repeatText.transform.DOScale(1f, 1f).SetEase(Ease.OutSine);
                    });
                    await repeatText.DOFade(0f, 0f).AsyncWaitForCompletion();
                    
                    await repeatText.DOFade(1f, 0.4f).SetEase(Ease.OutSine).AsyncWaitForCompletion();

                    // New pulses are refused while the prompt waits for input.
                    SetReadSpectrum(false);
                    
                    float power = 0;
                    bool res = false;

                    while (true)
                    {
                        // Holding Space or the left mouse button charges power at 0.375 per second
                        // and passes that amount divided by 15 to CaseChange. Releasing drains
                        // power at 3 per second while it is above zero. Getting past 2 takes about
                        // 5.3 seconds of holding.
                        switch (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Mouse0))
                        {
                            case true:
                                power += Time.deltaTime * 0.5f * 0.75f;
                                res = SoundManager.Instance.OsuCase.CaseChange(Time.deltaTime * 0.5f * 0.75f / 15f);
                                break;
                            // With no input and power at or below zero, neither branch runs and
                            // res keeps its last value.
                            case false when power > 0:
                                power -= Time.deltaTime * 3f;
                                res = SoundManager.Instance.OsuCase.CaseChange(-Time.deltaTime * 3f / 15f);
                                break;
                        }

                        // At power 2 the prompt is scaled to 1.2.
                        repeatText.transform.localScale =
                            Vector3.one * Mathf.Abs(1f + power * 0.1f);

                        if (power > 2f)
                        {
                            repeatText.transform.DOScale(2f, 1f).SetEase(Ease.OutSine);
                            await repeatText.DOFade(0f, 0.2f).SetEase(Ease.OutSine).AsyncWaitForCompletion();
                            repeatText.gameObject.SetActive(false);
                            break;
                        }

                        await UniTask.Yield();
                    }
                    
                    // The refill tween starts only after _fillCalled is cleared at the end of this
                    // branch.
                    _fill = true;

                    // res holds the last CaseChange result; when it is true, an extra half second
                    // passes before the restart.
                    if (res)
                        await UniTask.Delay(500);
                    
                    SoundManager.Instance.OsuCase.RepLevel();
                    
                    await RepeatTransition();

                    // Destroy takes effect at the end of the frame, so childCount and the indices
                    // stay stable while this loop runs.
                    for (int i = 0; i < hitsParent.childCount; i++)
                        Destroy(hitsParent.GetChild(i).gameObject);
                    
                    SetReadSpectrum(true);
                    _fail = false;
                    
                    _slider = 0f;
                    _fillCalled = false;
                }
                else if (_pass && _run)
                {
                    // Pass path: _run is cleared first, so Update stops setting _pass and pulses
                    // are ignored. The branch then ends the level, covers the screen, resets the
                    // counters, runs ExitTransition and gives control back to the player before
                    // leaving the loop.
                    _run = false;
                    _pass = false;
                    
                    SoundManager.Instance.OsuCase.PassLevel();

                    await WaitRepeat();

                    _hitLimit = 9;
                    _hitCounts = 0;
                        
                    slider.value = _slider;
                    _fill = false;
                    
                    lenghtSlider.value = 0f;
                    speedSlider.value = 0.5f;    
                    
                    SetReadSpectrum(false);
                    await ExitTransition();
                        
                    for (int i = 0; i < hitsParent.childCount; i++)
                        Destroy(hitsParent.GetChild(i).gameObject);

                    SetReadSpectrum(true);
                    _fail = false;
                    
                    _slider = 0f;
                    _fillCalled = false;
                    
                    // The player was disabled by StartTransition.
                    player.enabled = true;

                    break;
                }

                await UniTask.Yield();
            }
        }

        /// <summary>
        /// true accepts both pulse types again and false blocks them; either way it overwrites the
        /// inspector values of disableBass and disableSnare.
        /// </summary>
        public void SetReadSpectrum(bool read)
        {
            disableBass = !read;
            disableSnare = !read;
        }

        /// <summary>
        /// Ignored while failing, before RunGame sets _run, or while bass is disabled. Otherwise it
        /// restarts the pulse at full strength, even if the last one has not decayed.
        /// </summary>
        public void OnBass()
        {
            if (_fail)
                return;
            
            if (!_run || disableBass)
                return;
            
            _bassValue = 1f;
        }

        public void OnSnare()
        {
            if (_fail)
                return;
            
            if (!_run || disableSnare)
                return;
            
            _snareValue = 1f;
        }

        /// <summary>
        /// Each call removes 0.2 of health, so from full health the fifth kick reaches the 0.001
        /// floor and raises _fail. The clamp keeps health from reaching zero, so the test compares
        /// against the floor.
        /// </summary>
        public void KickSlider()
        {
            if (_fail)
                return;
            
            _slider -= 0.2f;
            _slider = Mathf.Clamp(_slider, 0.001f, 1f);
            slider.DOValue(_slider, 0.4f).SetEase(Ease.OutSine);
            
            if (_slider <= 0.001f)
                _fail = true;
        }

        /// <summary>
        /// A meh hit restores 0.025 and any other hit 0.05, capped at 1; ignored while failing.
        /// </summary>
        public void RegenSlider(bool meh)
        {
            if (_fail)
                return;
            
            if (meh)
                _slider += 0.025f;
            else
                _slider += 0.05f;
            
            _slider = Mathf.Clamp(_slider, 0.001f, 1f);
            slider.DOValue(_slider, 0.4f).SetEase(Ease.OutSine);
        }

        /// <summary>
        /// Integer division drops the milliseconds: 125000 gives 125 s, shown as "2:05".
        /// </summary>
        private string FormatTime(int ms)
        {
            int totalDuration = ms / 1000;
            int minutes = (totalDuration / 60);
            int seconds = totalDuration % 60;
            
            return $"{minutes}:{seconds:00}";
        }

        /// <summary>
        /// Runs every frame, also before RunGame is called, and polls SoundManager for the playback
        /// position each time.
        /// </summary>
        private void Update()
        {
            float[] desc = SoundManager.Instance.OsuCase.GetDesc();
            
            lenghtSlider.value = desc[0];
            lenghtNowText.text = FormatTime((int)desc[0]);

            // Once position divided by length reaches 1 during a run, _pass is set for RunGame to
            // pick up.
            if (lenghtSlider.value / lenghtSlider.maxValue >= 1f && _run)
                _pass = true;
            
            if (_fill)
            {
                if (!_fillCalled)
                {
                    // Refill: the bar jumps to the floor and tweens to full over 2.6 s, and the
                    // OnComplete clears _fill.
                    slider.value = 0.001f;
                    _slider = 1f;
                    slider.DOValue(_slider, 2.6f).SetEase(Ease.OutSine).OnComplete(() => _fill = false);
                }
                
                _fillCalled = true;
            }
            
            // Lerp clamps its factor to 1, so with damping 5 any frame longer than 0.2 s drops the
            // value straight to 0, and a pulse that arrived in that frame spawns nothing.
            _bassValue = Mathf.Lerp(_bassValue, 0, bassDamping * Time.deltaTime);
            _snareValue = Mathf.Lerp(_snareValue, 0, snareDamping * Time.deltaTime);
            
            // A spawn needs the value above the threshold now, below it at the end of the last
            // frame, and the delay timer expired. A pulse that arrives while the timer is still
            // running is lost, because on the next frame it already counts as used.
            if (_bassValue > bassTreshold && !_bassUsed && _hitDelay < 0f)
            {
                _hitDelay = hitDelay; _hitCounts++;
                
                Vector3 localPos = positioner.GetNextPosition();
                
                // Bass hits always use the first prefab.
                GameObject hit = Instantiate(bassPrefabs[0], hitsParent);
                
                RectTransform rect = hit.GetComponent<RectTransform>();
                rect.anchoredPosition = localPos;

                // Moved to first sibling, so newer hits draw behind older ones.
                rect.SetAsFirstSibling();
                rect.name = $"bass_{_hitCounts}";
                hit.GetComponentInChildren<HitController>().SetNumber(_hitCounts);

                // With a limit of 9, the ninth hit shows 9 and the next one shows 1.
                if (_hitCounts >= _hitLimit)
                {
                    _hitCounts = 0;
                }
            }
            
            // Checked after bass, whose spawn in the same frame has already reset _hitDelay; a
            // bass and a snare together spawn only the bass hit.
            if (_snareValue > snareTreshold && !_snareUsed && _hitDelay < 0f)
            {
                _hitDelay = hitDelay; _hitCounts++;
                
                var localPos = positioner.GetNextPosition(true);
                var select = 0;

                // The value has already decayed once this frame. At 60 fps a fresh pulse is about
                // 0.92 and picks the rotated prefab, while at 20 fps it is 0.75 and picks the
                // plain one.
                if (_snareValue > snareTailTreshold)
                {
                    select = 1;
                }
                
                GameObject hit = Instantiate(snarePrefabs[select], hitsParent);

                RectTransform rect = hit.GetComponent<RectTransform>();
                rect.anchoredPosition = localPos;
                
                if (select == 1)
                {
                    rect.rotation = Quaternion.Euler(0, 0, 45f);
                    // Compensate is called after the 45 degree rotation has been applied.
                    rect.GetComponent<HitCompensateRot>().Compensate();
                }
                
                rect.SetAsFirstSibling();
                rect.name = $"snare_{_hitCounts}";
                hit.GetComponentInChildren<HitController>().SetNumber(_hitCounts);
                
                if (_hitCounts >= _hitLimit)
                {
                    _hitCounts = 0;
                }
            }
            
            // Resets the numbering when nothing has spawned for 0.9 s after the timer ran out, for
            // example 1.9 s after the last hit when hitDelay is 1.
            if (_hitDelay < -0.9f)
                _hitCounts = 0;

            // Stored after both checks, so the next frame can detect a new rising edge.
            _bassUsed = _bassValue > bassTreshold;
            _snareUsed = _snareValue > snareTreshold;

            _hitDelay -= Time.deltaTime;
        }

        /// <summary>
        /// Covers the game: fades out the UI and the hits, hides and confines the cursor, restores
        /// the saved Image material, then ramps both shader values from 0 to 1. The blur ramp is
        /// not awaited and runs alongside; only the fade ramp is waited on, which takes roughly a
        /// second at its random speed.
        /// </summary>
        private async UniTask WaitRepeat()
        {
            user.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            hitsParent.GetComponent<CanvasGroup>().DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
            cursorTrail.SetActive(false);
            
            transition.material.SetFloat("_FadingFade", 0f);
            transition.material.SetFloat("_GaussianBlurFade", 0);
            
            SSHStyleManager.API.Outline.SetColorOutlineStrength(0.11f);
            
            GetComponent<Image>().material = _oldMat;

            transition.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            // Leaves 80 ms between starting the overlay fade-in and hiding the game canvas.
            await UniTask.Delay(TimeSpan.FromSeconds(0.08f));
            _canvas.DOFade(0f, 0.1f).SetEase(Ease.OutQuad);
            
            UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_GaussianBlurFade"), 1f,
                    Time.deltaTime * Random.Range(0.64f, 0.86f) * 1.2f);
                
                transition.material.SetFloat("_GaussianBlurFade", fade);
                
                return !Mathf.Approximately(fade, 1f);
            });
            
            await UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_FadingFade"), 1f,
                    Time.deltaTime * Random.Range(0.8f, 0.96f) * 1.2f);
                
                transition.material.SetFloat("_FadingFade", fade);
                
                return !Mathf.Approximately(fade, 1f);
            });
        }
        
        /// <summary>
        /// Reveals the game after a fail: brings back the UI and the hits, puts the transition
        /// material on this Image, and ramps the fade value back to 0 at double speed, in about
        /// half a second. The blur ramp again runs without being awaited.
        /// </summary>
        private async UniTask RepeatTransition()
        {
            user.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            hitsParent.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            
            SoundManager.Instance.OsuCase.RepLevel();
            
            SSHStyleManager.API.Outline.SetColorOutlineStrength(3f);

            GetComponent<Image>().material = transition.material;
            
            _canvas.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            
            await UniTask.Delay(TimeSpan.FromSeconds(0.08f));
            transition.DOFade(0f, 0.1f).SetEase(Ease.OutQuad);

            await UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_FadingFade"), 0f,
                    Time.deltaTime * Random.Range(0.8f, 0.96f) * 2f);
                
                transition.material.SetFloat("_FadingFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_GaussianBlurFade"), 0f,
                    Time.deltaTime * Random.Range(0.64f, 0.86f) * 2f);
                
                transition.material.SetFloat("_GaussianBlurFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            cursorTrail.SetActive(true);
        }
        
        /// <summary>
        /// After a pass: puts the transition material on this Image, brings in the overlay, hides
        /// the game canvas and ramps both values toward 0, then turns off the cursor trail and
        /// fades the overlay out.
        /// </summary>
        private async UniTask ExitTransition()
        {
            GetComponent<Image>().material = transition.material;
            transition.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            
            await UniTask.Delay(TimeSpan.FromSeconds(0.08f));
            _canvas.DOFade(0f, 0.1f).SetEase(Ease.OutQuad);

            await UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_FadingFade"), 0f,
                    Time.deltaTime * Random.Range(0.8f, 0.96f) * 2f);
                
                transition.material.SetFloat("_FadingFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_GaussianBlurFade"), 0f,
                    Time.deltaTime * Random.Range(0.64f, 0.86f) * 2f);
                
                transition.material.SetFloat("_GaussianBlurFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            cursorTrail.SetActive(false);
            transition.DOFade(0f, 0.1f).SetEase(Ease.OutQuad);
        }
        
        /// <summary>
        /// Before a level: shows the UI, disables player control, confines the cursor, covers the
        /// screen with both ramps, then saves the Image's material into _oldMat and swaps in the
        /// transition material before showing the game canvas.
        /// </summary>
        private async UniTask StartTransition()
        {
            user.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            hitsParent.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            

            player.enabled = false;
            
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
            
            gameScreen.SetActive(true);
            // gameScreen stays active for exactly one frame.
            await UniTask.NextFrame();
            gameScreen.SetActive(false);

            UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_GaussianBlurFade"), 1f,
                    Time.deltaTime * Random.Range(0.64f, 0.86f) * 1.2f);
                
                transition.material.SetFloat("_GaussianBlurFade", fade);
                
                return !Mathf.Approximately(fade, 1f);
            });
            
            await UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_FadingFade"), 1f,
                    Time.deltaTime * Random.Range(0.8f, 0.96f) * 1.2f);
                
                transition.material.SetFloat("_FadingFade", fade);
                
                return !Mathf.Approximately(fade, 1f);
            });
            
            Image buffer = GetComponent<Image>();
            _oldMat = buffer.material;
            buffer.material = transition.material;
            _canvas.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            await UniTask.Delay(TimeSpan.FromSeconds(0.08f));
            transition.DOFade(0f, 0.1f).SetEase(Ease.OutQuad);
            
            SSHStyleManager.API.Outline.SetColorOutlineStrength(3f);
            cursorTrail.SetActive(true);
        }
        
        /// <summary>
        /// Reveals the game after StartTransition by ramping both values back to 0; only the fade
        /// ramp is awaited before the cursor trail is shown.
        /// </summary>
        private async UniTask EndTransition()
        {
            await UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_FadingFade"), 0f,
                    Time.deltaTime * Random.Range(0.8f, 0.96f) * 2f);
                
                transition.material.SetFloat("_FadingFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            UniTask.WaitWhile(() =>
            {
                float fade = Mathf.MoveTowards(transition.material.GetFloat("_GaussianBlurFade"), 0f,
                    Time.deltaTime * Random.Range(0.64f, 0.86f) * 2f);
                
                transition.material.SetFloat("_GaussianBlurFade", fade);
                
                return !Mathf.Approximately(fade, 0f);
            });
            
            cursorTrail.SetActive(true);
        }

        /// <summary>
        /// Leaves both transition values at 1, the opposite of what Start sets.
        /// </summary>
        private void OnDisable()
        {
            transition.material.SetFloat("_FadingFade", 1f);
            transition.material.SetFloat("_GaussianBlurFade", 1f);
        }
    }
}
