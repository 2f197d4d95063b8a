/*
 * Defines a step-based tutorial base and the first tutorial, which plays the intro video.
 * Active(step) acts only when step equals CurStep, so steps run in order and each runs once per
 * instance. Tutorial1 starts the video in step 0. OnUpdate then polls the playback time and, near
 * the clip's end, completes the tutorial once, which marks it done in TutorialSystem, activates
 * Tutorial2 and hides the video.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public abstract class BaseTutorial : ITutorial
    {
        protected UnityEngine.EventSystems.EventSystem eventSystem;
        
        public int CurStep { get; set; }
        public E_Tutorial Id { get; set; }
        protected TutorialSystem tutSystem => TutorialSystem.Instance;
        protected UITutorial uiTutorial => tutSystem.UITutorial;

        public BaseTutorial(E_Tutorial id)
        {
            Id = id;
            CurStep = 0;
        }

        public abstract void Active(int step);

        public virtual void OnUpdate()
        {
            
        }
        public virtual void Init()
        {
        }

        public virtual void Complete()
        {
            tutSystem.CompleteTut(Id);
        }

        /// <summary>
        /// Looks up the EventSystem on GameEventSystemManager once and reuses it afterwards.
        /// </summary>
        protected UnityEngine.EventSystems.EventSystem GetEventSystem()
        {
            if (eventSystem != null) return eventSystem;
            eventSystem = GameEventSystemManager.Instance.GetComponent<UnityEngine.EventSystems.EventSystem>();
            return eventSystem;
        }
    }

    public class Tutorial1 : BaseTutorial
    {
        private bool isCompleted;
        double curTime;
        double videoLenght;

        public Tutorial1(E_Tutorial id) : base(id)
        {
            isCompleted = false;
        }

        public override void Active(int step)
        {
            // Step 0 raises CurStep to 1 after it runs, so a repeated Active(0) is ignored.
            if (step != CurStep) return;
            tutSystem.CurTutActive = this;
            switch (step)
            {
                case 0:
                    Step0();
                    CurStep++;
                    break;
            }
        }

        /// <summary>
        /// Completion fires once playback is within 0.2 s of the clip length: for a 30 s clip, time
        /// 29.85 gives 30.05, which is at least 30.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (tutSystem.VideoIntro == null) return;
            curTime = tutSystem.VideoIntro.time;
            if (curTime + 0.2 >= videoLenght)
            {
                LoopPointReached();
            }
        }

        /// <summary>
        /// Records the clip length for OnUpdate and posts the two start events to the tracking
        /// dispatcher.
        /// </summary>
        async void Step0()
        {
            tutSystem.VideoIntro.gameObject.SetActive(true);
            tutSystem.VideoIntro.Play();
            curTime = 0;
            videoLenght = tutSystem.VideoIntro.clip.length;
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent,
                new BaseAirBridgeEventData("start_tutorial"));
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent,
                new BaseAirBridgeEventData("first_start_tutorial"));
        }

        /// <summary>
        /// OnUpdate keeps calling this every frame near the end, so the flag lets Complete run only
        /// once.
        /// </summary>
        private void LoopPointReached()
        {
            if(isCompleted) return;
            isCompleted = true;
            Complete();
        }
        
        
        /// <summary>
        /// Base Complete reports this tutorial to TutorialSystem before the next tutorial is
        /// activated.
        /// </summary>
        public override void Complete()
        {
            base.Complete();
            tutSystem.ActiveTut(E_Tutorial.Tutorial2);
            tutSystem.VideoIntro.gameObject.SetActive(false);
        }
    }
}
