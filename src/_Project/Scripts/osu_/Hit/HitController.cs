/*
 * Runs one rhythm-game hit circle. On enable it fades in while the approach ring, pace, shrinks
 * from scale 3 to 0.85. A click while the ring is in the scoring window scores it, a click outside
 * the window or an expired ring is a miss. Tailed circles then slide to the tail end, and leaving
 * the circle during the slide counts as a miss. Results go to OsuController through RegenSlider or
 * KickSlider, and passText entries show the grade.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.osu_.Hit
{
    public class HitController : MonoBehaviour, IPointerDownHandler, IPointerExitHandler
    {
        
        /// <summary>
        /// Approach ring. Its local x scale is the timing value that Click judges.
        /// </summary>
        [SerializeField] private RectTransform pace;
        [SerializeField] private Animator paceAnim;
        [SerializeField] private Image paceCore;
        
        /// <summary>
        /// Seconds for the ring to shrink from 3 to 0.85.
        /// </summary>
        [SerializeField] [Space(5)] private float duration = 2;
        /// <summary>
        /// Upper scale of the scoring window. A click is scored only while the scale is between
        /// 0.85 and this value.
        /// </summary>
        [SerializeField] private float durationCheck = 2;
        /// <summary>
        /// Scale threshold between the two grades. Below it shows passText[0], at or above it shows
        /// passText[1] and marks the hit as meh.
        /// </summary>
        [SerializeField] private float checkOk = 2.4f;
        
        [SerializeField] [Space(5)] private TextMeshProUGUI nText;
        [SerializeField] private TextMeshProUGUI[] passText;
        
        private Tween _paceScaleTween;

        [Header("Tail")]
        [SerializeField] [Space(5)] private bool isTailed;
        [SerializeField] private float tailDuration;
        
        /// <summary>
        /// True while a tail slide runs. Only then does leaving the pointer area count.
        /// </summary>
        private bool _tailed;
        private bool _dropped;
        
        [SerializeField] private RectTransform[] endTail;
        [SerializeField] private RectTransform tail;

        [SerializeField] [Space(5)] private UnityEvent onClick;

        /// <summary>
        /// Pressing the circle only raises onClick. Scoring happens in Click, on whatever calls it.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            onClick?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_tailed) return;
            _dropped = true;
        }

        private CanvasGroup _group;
        private Animator _anim;
        
        /// <summary>
        /// Each enable sets the circle invisible and the ring to scale 3 at once with zero-length
        /// tweens, then starts the approach.
        /// </summary>
        private void OnEnable()
        {
            _group = GetComponent<CanvasGroup>();
            _anim = GetComponent<Animator>();
            _group.DOFade(0f, 0f);
            paceCore.DOFade(0f, 0f);
            pace.DOScale(3f, 0f);
            ProcessButton();
        }
        
        private bool _run;
        private bool _miss;

        /// <summary>
        /// Tells the controller first, then plays the miss animations. Tailed circles wait 0.2 s
        /// before the ring tween is killed.
        /// </summary>
        private async void Miss()
        {
            _miss = true;
            
            OsuController.Instance.KickSlider();
            _anim.SetTrigger("miss");
            paceAnim.SetTrigger("miss");
            if (isTailed)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(0.2f));
            }
            _paceScaleTween.Kill();
            // A small 2 percent swell of the ring marks the end of the attempt.
            pace.DOScale(pace.localScale.x * 1.02f, 0.2f).SetEase(Ease.OutSine);
            _run = false;

            // For tailed circles, also fades out the tail and its end marker.
            if (!isTailed) return;
            tail.GetComponent<CanvasGroup>().DOFade(0f, tailDuration / 4).SetEase(Ease.InSine);
            endTail[0].GetComponent<CanvasGroup>().DOFade(0f, tailDuration / 2).SetEase(Ease.InSine);
        }

        public void Click()
        {
            // Ignores clicks after the attempt has ended, whether by hit, miss or ring timeout.
            if (!_run) return;
            var meh = false;
            // For example, with durationCheck 2, a click at scale 2.5 is too early and a miss. A
            // click at 1.5 scores, and with checkOk 2.4 it shows passText[0].
            if (pace.localScale.x > 0.85f && pace.localScale.x < durationCheck)
            {
                if (!isTailed)
                {
                    if (pace.localScale.x < checkOk)
                    {
                        passText[0].gameObject.SetActive(true);
                    }
                    else
                    {
                        passText[1].gameObject.SetActive(true);
                        meh = true;
                    }
                }
                _anim.SetTrigger("click");
                paceAnim.SetTrigger("click");
                // Killing the approach tween skips its OnComplete, so the timeout Miss never fires
                // after a scored click.
                _paceScaleTween.Kill();
                _run = false;
                if (!isTailed)
                {
                    OsuController.Instance.RegenSlider(meh);
                    pace.DOScale(pace.localScale.x * 1.02f, 0.4f).SetEase(Ease.InSine);
                }
                else
                {
                    // Tailed circles report to the controller only after the tail finishes, and
                    // the grade is computed there from the scale at click time.
                    Tail(pace.localScale.x, meh);
                }
            }
            else
            {
                Miss();
            }
        }

        /// <summary>
        /// Slides the circle and its ring to endTail[0] plus endTail[1] over tailDuration while the
        /// ring grows by 40 percent. After two waits, at about 0.30 and then 0.33 of tailDuration,
        /// it shows the grade and plays drop. For example, with a tailDuration of 2 s the waits are
        /// about 0.60 s and 0.65 s.
        /// </summary>
        public async void Tail(float paceScale, bool meh)
        {
            _tailed = true;
            transform.DOLocalMove(endTail[0].anchoredPosition + endTail[1].anchoredPosition, tailDuration)
                .SetEase(Ease.OutSine);
            pace.DOLocalMove(endTail[0].anchoredPosition + endTail[1].anchoredPosition, tailDuration)
                .SetEase(Ease.OutSine);
            _paceScaleTween = pace.DOScale(pace.localScale.x * 1.4f,
                tailDuration / 3.33f + tailDuration / 3.076f).SetEase(Ease.InOutSine);
            tail.GetComponent<CanvasGroup>().DOFade(0f, tailDuration / 2).SetEase(Ease.InSine);
            endTail[0].GetComponent<CanvasGroup>().DOFade(0f, tailDuration).SetEase(Ease.InSine);
            await UniTask.Delay(TimeSpan.FromSeconds(tailDuration / 3.33f));
            // Checked only at the first wait. A pointer exit after this point has no effect.
            if (_dropped) Miss();
            await UniTask.Delay(TimeSpan.FromSeconds(tailDuration / 3.076f));
            if (paceScale < checkOk)
            {
                passText[0].gameObject.SetActive(true);
            }
            else
            {
                passText[1].gameObject.SetActive(true);
            }
            _anim.SetTrigger("drop");
            _tailed = false;
            // RegenSlider is skipped if Miss already ran, so the controller hears about the circle
            // once.
            if (!_miss)
            {
                OsuController.Instance.RegenSlider(meh);
            }
        }

        public void SetNumber(int n)
        {
            nText.text = n.ToString();
        }

        /// <summary>
        /// Starts the approach. If the ring reaches 0.85 with no scored click, OnComplete calls
        /// Miss.
        /// </summary>
        private void ProcessButton()
        {
            _group.DOFade(1f, duration).SetEase(Ease.InOutSine);
            // The ring core fades over 1.5 times the approach duration, so it is not fully opaque
            // when the ring times out.
            paceCore.DOFade(1f, duration * 1.5f).SetEase(Ease.InQuad);
            _paceScaleTween = pace.DOScale(0.85f, duration).SetEase(Ease.InQuad).OnComplete(Miss);
            _run = true;
        }
    }
}
