/*
 * Shows a short floating text over one in-game object, such as a reload notice, and keeps it
 * facing the camera. It listens on the global dispatcher from Awake until OnDestroy and ignores
 * events for other objects. A matching trigger sets the text and color, then fades the text in,
 * holds it and fades it out. Triggers that come sooner than delayBetweenShow are dropped, and the
 * owner's death hides the text.
 */
using System;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CombatSystem.GamePlay
{
    public class GameObjectReloadTextController : MonoBehaviour
    {
        /// <summary>
        /// Event payloads are compared with this object by reference.
        /// </summary>
        [SerializeField] private InGameObject objectGame;
        
        [SerializeField] private TMP_Text textReload;
        [SerializeField] private float delayBetweenShow = 0.2f;
        
        [SerializeField] private float animateFadeInDuration = 0.3f;
        [SerializeField] private float animateFadeOutDuration = 0.3f;
        /// <summary>
        /// Both fades start together, and the fade-out first waits this long. With the defaults the
        /// text is fully shown at 0.3 s and hidden at 1.7 s.
        /// </summary>
        [SerializeField] private float animateStaticDuration = 1.4f;

        private Tween tweenAnimateIn;
        private Tween tweenAnimateOut;

        private bool isDelay;
        
        private Camera mainCamera;
        
        private void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.TriggerReloadText, OnTriggerReloadText);
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }

        private void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.TriggerReloadText, OnTriggerReloadText);
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
        }
        
        private void Start()
        {
            mainCamera = CameraController.Instance.MainCamera;
        }
        
        private void LateUpdate()
        {
            if (mainCamera)
            {
                //Billboard
                transform.rotation = mainCamera.transform.rotation;
            }
        }

        private void OnCharacterDie(object e)
        {
            var dieParameter = (ICharacterDieParameter)e;

            if ((object)dieParameter.Victim != objectGame)
                return;
            
            // Killing both tweens stops a pending fade-out from acting later. Clearing isDelay
            // lets the next trigger show at once.
            if(tweenAnimateIn != null)
                tweenAnimateIn.Kill();
            if(tweenAnimateOut != null)
                tweenAnimateOut.Kill();
            
            textReload.gameObject.SetActive(false);
            textReload.color = new Color(textReload.color.r, textReload.color.g, textReload.color.b , 0);

            isDelay = false;
        }

        private void OnTriggerReloadText(object obj)
        {
            var context = (ReloadTextTriggerData)obj;

            if ((object)context.gameObject != objectGame)
                return;

            // The text and color change even if the delay window then drops the show.
            textReload.text = context.content;
            textReload.color = context.color;
            
            AnimateShowText();
        }

        private async void AnimateShowText()
        {
            if (isDelay) return;

            isDelay = true;

            if(tweenAnimateIn != null)
                tweenAnimateIn.Kill();
            if(tweenAnimateOut != null)
                tweenAnimateOut.Kill();
            
            textReload.gameObject.SetActive(true);
            textReload.color = new Color(textReload.color.r, textReload.color.g, textReload.color.b , 0);

            tweenAnimateIn = textReload.DOFade(1, animateFadeInDuration);
            tweenAnimateOut = textReload.DOFade(0, animateFadeOutDuration).SetDelay(animateStaticDuration).OnComplete(delegate
            {
                textReload.gameObject.SetActive(false);
            });

            // The default 0.2 gives a 200 ms window. A trigger 150 ms after a show is dropped, and
            // one at 250 ms restarts the animation.
            await UniTask.Delay((int)(delayBetweenShow*1000));

            isDelay = false;
        }
    }

    /// <summary>
    /// Payload for TriggerReloadText. The alpha of its color is set to zero when a show starts.
    /// </summary>
    public class ReloadTextTriggerData
    {
        public IGameObject gameObject;
        public string content;
        public Color color;

        public ReloadTextTriggerData(IGameObject gameObject, string content, Color color)
        {
            this.gameObject = gameObject;
            this.content = content;
            this.color = color;
        }
    }
}
