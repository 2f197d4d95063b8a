/*
 * Arena window. Its fight button publishes a FindMatchData under ArenaAction.FindMatch, with
 * hasBetting taken from the competitor toggle, and then signals the switch to the matchmaking
 * window.
 */
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {

    public class FindMatchData {
        public bool hasBetting;
    }
    public class ArenaWindow : UIWindow {

        [SerializeField] private UIButton buttonFight;
        [SerializeField] private UIToggle toggleCompetitor;

        protected override void OnEnabled () {
            buttonFight.onClickEvent.AddListener (OnFightClicked);
        }

        protected override void OnDisabled () {
            buttonFight.onClickEvent.RemoveListener (OnFightClicked);
        }

        private void OnFightClicked () {
            var data = new FindMatchData {
                hasBetting = toggleCompetitor.isOn,
            };
            // The data is stored before the window switch is signalled, and MatchMakingPanel reads
            // it in OnEnabled.
            EventManager.EmitEvent (ArenaAction.FindMatch, data);
            Signal.Send (StreamId.Window.WindowRentingMatchMaking, "");
        }
    }
}
