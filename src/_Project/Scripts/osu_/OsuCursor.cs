/*
 * Makes a UI cursor follow the mouse inside a canvas. On each left click it plays a particle burst
 * and a short scale punch.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Project.Scripts.osu_
{
    public class OsuCursor : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        private RectTransform _rect;

        [SerializeField] private ParticleSystem click;
        
        private void Start()
        {
            _rect = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // Converts the screen mouse position into the canvas rect's local space, using the
            // canvas's world camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.transform as RectTransform,
                Input.mousePosition,
                canvas.worldCamera,
                out var pos
            );
            _rect.localPosition = pos;

            if (Input.GetMouseButtonDown(0))
            {
                click.Play();
                // Three chained tweens shrink to 0.86, overshoot to 1.032 and settle at 1, for
                // about 0.17 s in total.
                transform.DOScale(0.86f, 0.052f).SetEase(Ease.OutQuad).OnComplete(
                    () =>
                    {
                        transform.DOScale(1.032f, 0.07f).SetEase(Ease.OutBack).OnComplete(
                            () =>
                            {
                                transform.DOScale(1f, 0.046f).SetEase(Ease.OutQuad);
                            });
                    });
            }
        }
    }
}
