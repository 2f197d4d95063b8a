/*
 * Matchmaking window. On enable it reads the betting flag that ArenaWindow published and opens a
 * Socket.IO connection whose query carries the token, the selected hero, the weapon and the
 * betting flag. It then listens for queue changes and match creation. Queue changes update the
 * player-count label. Match creation stores the room address and sets a flag, which Update
 * consumes once to move to the PvP scene. Disabling the window removes the exit listener and
 * closes the socket.
 */
using System.Collections.Generic;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;
using SocketIOClient;
using System;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using TMPro;

namespace Game.UI {
    public class MatchMakingPanel : UIWindow {

        [SerializeField] private UIButton buttonExit;

        [SerializeField] private TMP_Text textPlayerFound;

        [SerializeField] private TMP_Text textEstimatedTime;
        /// <summary>
        /// Example: current 3 and max 10 give "Player found 3/10".
        /// </summary>
        private string textPlayerFoundFormat = "Player found {0}/{1}";
        private string textEstimateTimeFormat = "Estimated time {0}";

        /// <summary>
        /// One controller per panel. Each StartFindMatch call replaces its Socket through Open.
        /// </summary>
        private MatchMakingSocketController matchMakingSocket = new MatchMakingSocketController ();

        /// <summary>
        /// Hands off from OnMatchCreated to Update, which starts the scene change inside the frame
        /// loop.
        /// </summary>
        private bool isMatchFound;

        private bool hasBetting;

        protected override void OnEnabled () {
            var data = EventManager.GetData<FindMatchData> (ArenaAction.FindMatch);
            hasBetting = data.hasBetting;

            buttonExit.onClickEvent.AddListener (OnQuitMatchMaking);
            StartFindMatch ();
        }

        protected override void OnDisabled () {
            buttonExit.onClickEvent.RemoveListener (OnQuitMatchMaking);
            StopFindMatch ();
        }

        private string GetSelectingHero () {
            // The selected hero's CharID is sent as text in the socket query.
            var selectingHero = APIManager.Data.VmListHero.SelectedHero.CharacterData.CharID;
            return selectingHero.ToString ();
        }

        private string GetSelectingWeapon () {
            // Takes the first equipped item whose type is Weapon; its ingame_id goes into the
            // query.
            var weapon = APIManager.Data.VmListHero.SelectedHero.HeroData.equipped.Find (x => x.equipment_type == CombatSystem.Core.EquipmentType.Weapon);
            return weapon.equipment.ingame_id.ToString ();
        }

        void Update () {
            if (!isMatchFound) {
                return;
            }

            // Cleared before the scene change so later frames don't start it again.
            isMatchFound = false;
            GoToPvpScene ();

        }

        void StartFindMatch () {
            var host = APIManager.Config.matchMaking.GetFinalSocketUrl (APIManager.Config.Environment);
            var accessToken = APIManager.Data.tokenData.access_token;
            var heroId = GetSelectingHero ();
            var weaponId = GetSelectingWeapon ();
            // hasBetting.ToString sends "True" or "False".
            var option = new Dictionary<string, string> {
                { "hero", heroId },
                { "weapon", weaponId },
                { "has_betting", hasBetting.ToString () },
            };

            matchMakingSocket.Open (host, accessToken, option);

            // The handlers are registered before Connect so that events arriving right after the
            // connection opens reach them.
            matchMakingSocket.Socket.On ("queue:player_changes", OnQueuePlayerChanged);
            matchMakingSocket.Socket.On ("match:created", OnMatchCreated);
            matchMakingSocket.Socket.OnError += OnMatchMakingError;
            matchMakingSocket.Socket.OnDisconnected += OnDisconnected;

            matchMakingSocket.Connect ();
        }

        /// <summary>
        /// Unregisters everything StartFindMatch added to this socket.
        /// </summary>
        private void OnDisconnected (object sender, string e) {
            matchMakingSocket.Socket.Off ("queue:player_changes");
            matchMakingSocket.Socket.Off ("match:created");
            matchMakingSocket.Socket.OnError -= OnMatchMakingError;
            matchMakingSocket.Socket.OnDisconnected -= OnDisconnected;
        }

        private void OnMatchCreated (SocketIOResponse response) {
            // The payload's match id, host and port become the arena room address, which is stored
            // on ArenaViewModel.
            var data = response.GetValue<MatchCreateData> ();

            var roomConnectData = new ArenaRoomConnectData () {
                gameId = data.match_id,
                host = data.host,
                port = data.port,
            };

            APIManager.Data.ArenaViewModel.roomConnectData = roomConnectData;

            isMatchFound = true;
        }

        private async void GoToPvpScene () {
            Signal.Send (StreamId.Window.WindowRentingHome, "");
            // Waits 2000 ms after signalling the home window, then shows the progress bar and
            // loads the PvP scene with its own loading screen turned off.
            await UniTask.Delay (2000);
            ControllerPopup.ShowLoadingProcessBar ();
            GameSceneManager.Instance.LoadScene (new CombatSystem.Content.SceneLoadParameters
            {
                SceneType = SceneNameType.Gameplay_PvpArena,
                ShowLoadingScreen = false,
                        AutoHideLoadingScreen = false
            });
        }

        private async void OnQueuePlayerChanged (SocketIOResponse response) {
            var data = response.GetValue<QueuePlayerChangeData> ();
            // Waits for the LastPostLateUpdate stage of Unity's player loop before writing the
            // label.
            await UniTask.Yield (PlayerLoopTiming.LastPostLateUpdate);
            textPlayerFound.text = string.Format (textPlayerFoundFormat, data.current, data.max);
        }

        private void OnMatchMakingError (object sender, string e) {
            Debug.Log ("error: " + e);
        }

        private void StopFindMatch () {
            // The OnError handler is also removed in OnDisconnected. Removing a delegate that is
            // no longer attached leaves a C# event unchanged.
            matchMakingSocket.Socket.OnError -= OnMatchMakingError;
            matchMakingSocket.Close ();
        }

        private void OnQuitMatchMaking () {
            Debug.Log ("Quit match making");
        }

    }
}
