/*
 * Collects analytics events, stores each as a file in a local cache folder and uploads them to the
 * backend in batches. A single persistent instance is created at startup. Creating it queues an
 * app-open event, and it listens on the tracking dispatcher. Each tracked UI, match, error,
 * notification and custom event, plus every focus and quit change, becomes a queued payload.
 * Cached events are sent only once the cache holds at least the configured batch size, and a
 * static flag keeps uploads from overlapping. After a successful batch, the next one is tried if
 * enough files remain.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Action = Tracking.Action;

namespace Tracking
{
    public class TrackingManager : MonoBehaviour
    {
        private static TrackingMobileDto _trackingDto;
        private static TrackingManager _instance;
        private static bool _isSendingLogs = false;
        /// <summary>
        /// Set by Init. TrySendLogs does nothing until it is true.
        /// </summary>
        public static bool InitDone = false;

        #region INIT

        private static string CacheDir => Application.persistentDataPath + "/Tracking";

        /// <summary>
        /// Unity runs this after the first scene loads. Reading Instance is enough to create the
        /// manager.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void InitAfterSceneLoad()
        {
            _ = Instance;
        }

        private static TrackingMobileDto TrackingDto => _trackingDto ??= new TrackingMobileDto();

        private static TrackingManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // AddComponent runs Awake right away while _instance is still null. Awake
                // therefore claims the instance and registers the listeners, and the assignment
                // below then stores the same component.
                GameObject go = new GameObject(nameof(TrackingManager));
                _instance = go.AddComponent<TrackingManager>();
                DontDestroyOnLoad(go);
                // Init contains no await, so it finishes before Instance returns, setting InitDone
                // and queuing the first-open event.
                Init().Forget();

                return _instance;
            }
        }

        private static async UniTask Init()
        {
            InitDone = true;
            new OpenAppPayload("First Open", Action.openApp,
                SceneManager.GetActiveScene().name).Queue();
        }

        /// <summary>
        /// Each event is written to a file named by its hash, so two events with the same hash
        /// overwrite each other and are sent once. Every cached event starts a send attempt.
        /// </summary>
        public static void CacheEvent(MobileEventDto ev)
        {
            Directory.CreateDirectory(CacheDir);
            string jsonStr = JsonConvert.SerializeObject(ev);
            File.WriteAllText(CacheDir + "/" + ev.hash, jsonStr);
            TrySendLogs().Forget();
        }

        private static async UniTaskVoid TrySendLogs()
        {
            // The flag is set before the first await. A call that arrives during an upload
            // therefore returns here, and its file waits for a later batch.
            if (_isSendingLogs || !InitDone)
            {
                return;
            }

            var dirInfo = new DirectoryInfo(CacheDir);
            // Files are taken oldest first, ordered by file creation time.
            var filess = dirInfo.GetFiles().OrderBy(p => p.CreationTime).ToArray();
            var numOfEventPerReq = APIManager.Config.tracking.numOfEventsPerRequest;
            // With fewer files than the batch size, nothing is sent. For example, with a batch
            // size of 10 and 7 files, the events stay cached until three more arrive.
            if (filess.Length >= numOfEventPerReq)
            {
                _isSendingLogs = true;
                bool isSendDone = false;
                try
                {
                    var filesTake = filess.Take(numOfEventPerReq).ToList();
                    var parseTasks = filesTake.Select(f => File.ReadAllTextAsync(f.FullName).AsUniTask());
                    var logs = await UniTask.WhenAll(parseTasks);
                    // The shared DTO is reused, so its event list is cleared before each batch.
                    TrackingDto.events.Clear();
                    foreach (var log in logs)
                    {
                        // A file that fails to deserialize is skipped, but it is still deleted
                        // with its batch after a successful send.
                        try
                        {
                            var ev = JsonConvert.DeserializeObject<MobileEventDto>(log);
                            TrackingDto.events.Add(ev);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Joins the event hashes newest first with '|' and applies HashMD5 to that
                    // text. The UTF-8 bytes of the result are then passed through EncryptAesCbc
                    // with the configured Key and Iv and Base64-encoded.
                    TrackingDto.checksum = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                            string.Join('|', TrackingDto.events.OrderByDescending(e => e.timestamp).Select(e => e.hash))
                                .HashMD5())
                        .EncryptAesCbc(APIManager.Config.tracking.Key, APIManager.Config.tracking.Iv));
                    await API.Tracking.SendLogs(TrackingDto);
                    // Files are deleted only after SendLogs completes without throwing. On failure
                    // they stay cached and are tried again on a later CacheEvent.
                    foreach (var file in filesTake)
                    {
                        file.Delete();
                    }

                    isSendDone = true;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }

                // The catch swallows the exception, so the flag is cleared after both success and
                // failure.
                _isSendingLogs = false;
                var newFiles = dirInfo.GetFiles();
                // Another batch follows only after a success, so a failing send does not start a
                // chain of immediate repeats.
                if (isSendDone && newFiles.Length >= numOfEventPerReq)
                {
                    TrySendLogs().Forget();
                }
            }
        }

        #endregion

        #region MAIN

        private void Awake()
        {
            // Only the first instance is kept and any later TrackingManager object is destroyed,
            // so the listeners are registered once.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);

                RegisterListener();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void RegisterListener()
        {
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.ButtonClick, OnTrackButton);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.ScreenView, OnTrackScreen);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.Error, OnTrackError);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.Notification, OnTrackNotification);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.CustomEvent, OnTrackCustomEvent);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.FindMatch, OnTrackFindMatch);
            APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.StartMatch, OnTrackStartMatch);
        }

        #endregion

        #region TRACKING

        /// <summary>
        /// Each handler casts the dispatcher data to its expected type, so posting a different type
        /// under these event IDs throws InvalidCastException.
        /// </summary>
        private void OnTrackStartMatch(object data)
        {
            StartMatchTrackingData trackingData = (StartMatchTrackingData)data;
            new StartMatchPayload(trackingData.eventName, trackingData).Queue();
        }

        private void OnTrackFindMatch(object data)
        {
            FindMatchTrackingData trackingData = (FindMatchTrackingData)data;
            new FindMatchPayload(trackingData.eventName, trackingData).Queue();
        }

        private void OnTrackCustomEvent(object data)
        {
            CustomTrackingData trackingData = (CustomTrackingData)data;
            new CustomPayload(trackingData.eventName, trackingData).Queue();
        }

        private void OnTrackNotification(object data)
        {
            NotificationTrackingData trackingData = (NotificationTrackingData)data;
            new NotificationPayload(trackingData.eventName, trackingData).Queue();
        }

        private void OnTrackError(object data)
        {
            ErrorTrackingData trackingData = (ErrorTrackingData)data;
            new ErrorPayload(trackingData.eventName, trackingData).Queue();
        }

        /// <summary>
        /// Button and screen events pass only the event name and one field, not the whole tracking
        /// data.
        /// </summary>
        private void OnTrackButton(object data)
        {
            ButtonClickTrackingData trackingData = (ButtonClickTrackingData)data;
            new ButtonClickPayload(trackingData.eventName, trackingData.targetScreen).Queue();
        }

        private void OnTrackScreen(object data)
        {
            ScreenViewTrackingData trackingData = (ScreenViewTrackingData)data;
            new ScreenViewPayload(trackingData.eventName, trackingData.screenName).Queue();
        }

        /// <summary>
        /// Gaining focus is logged as a resume, and losing focus is logged as running in the
        /// background.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                new OpenAppPayload("Focus App", Action.resumeApp, SceneManager.GetActiveScene().name).Queue();
            }
            else
            {
                new QuitAppPayload("Unfocus App", Action.runInBackground, SceneManager.GetActiveScene().name).Queue();
            }
        }

        private void OnApplicationQuit()
        {
            new QuitAppPayload("ApplicationQuit", Action.quitApp,
                SceneManager.GetActiveScene().name).Queue();
        }

        #endregion
    }
}
