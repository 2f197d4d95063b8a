// The start: plays Unity's part at start-up. It starts the game server stand-in, installs the scene table, loads
// BeforeSplash and runs frames, printing the game's log, until the main menu is open (exit code 0) or the frame limit
// passes (exit code 1). On the way it taps what a new player taps: guest login, accept, tap to play, skip tutorial.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using deVoid.UIFramework;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, "--frames");
            int maxFrames = at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 300000;
            int port = ConfiguredPort();
            // The server runs on its own threads, away from the loop's synchronization context.
            var server = Task.Run(() => GameServerHost.Start(port)).Result;
            Console.WriteLine($"[Start] Game server stand-in on http://127.0.0.1:{port}/");

            // A new device: PlayerPrefs and saved files go to a fresh folder, removed at the end.
            var device = Path.Combine(Path.GetTempPath(), "program-start-" + Environment.ProcessId);
            Directory.CreateDirectory(device);
            Directory.SetCurrentDirectory(device);

            Scenes.IgnoreTutorial = args.Contains("--ignore-tutorial");
            Scenes.Install();
            SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
            var player = new Player();
            bool open = EngineLoop.RunUntil(() => { player.Tap(); return MainMenuOpen(); }, maxFrames);

            Console.WriteLine(open
                ? $"[Start] The main menu is open (frame {Time.frameCount})."
                : $"[Start] The main menu did not open within {maxFrames} frames; the active scene is '{SceneManager.GetActiveScene().name}'.");
            if (Scenes.Missing.Count > 0) Console.WriteLine("[Start] Classes the scenes name that the build does not hold: " + string.Join(", ", Scenes.Missing));
            Task.Run(() => server.StopAsync()).Wait();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try { Directory.Delete(device, true); } catch (IOException) { }
            return open ? 0 : 1;
        }

        // The game server's port: game.devUrl of the APIConfig the game itself reads (Resources/APIConfig.json).
        public static int ConfiguredPort()
        {
            var config = Resources.Load<TextAsset>("APIConfig");
            var url = config == null ? null : (string)JObject.Parse(config.text).SelectToken("game.devUrl");
            return url != null && Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Port : GameServerHost.DefaultPort;
        }

        // The main menu is open when its MainMenuWindow shows.
        public static bool MainMenuOpen()
        {
            return SceneManager.GetActiveScene().name == nameof(SceneNameType.MainMenu)
                && Object.FindObjectsOfType<MonoBehaviour>().Any(c => c.GetType().Name == "MainMenuWindow" && c is IUIScreenController s && s.IsVisible);
        }
    }

    // The player's taps on the way to the main menu: each button is tapped when it shows, once per showing, unless a
    // loading screen covers it.
    public sealed class Player
    {
        private static readonly (string type, string button, string unless)[] Taps =
        {
            ("LoginPanel", "btnLoginAsGuest", null),
            ("GuestNoticePanel", "btnAccept", null),
            ("TapToPlayPanel", "btnTapToPlay", null),
            ("TutorialSystem", "btnSkipIntro", "CurTutActive"),
            ("TutorialSystem", "btnSkip", "CurTutActive"),
        };

        private readonly HashSet<Button> tapped = new HashSet<Button>();

        public void Tap()
        {
            if (Covered()) return;
            var shown = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var c in shown)
                foreach (var (type, button, needs) in Taps)
                {
                    if (c.GetType().Name != type) continue;
                    if (!(Member(c, button) is Button b) || !b) continue;
                    bool shows = b.gameObject.activeInHierarchy && b.interactable && (needs == null || Member(c, needs) != null);
                    if (!shows) { tapped.Remove(b); continue; }
                    if (!tapped.Add(b)) continue;
                    Console.WriteLine($"[Start] The player taps {type}.{button}");
                    b.onClick.Invoke();
                }
        }

        // A loading screen covers everything: nothing can be tapped while one shows.
        public static bool Covered()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().Any(c =>
                (c.GetType().Name == "LoadingScreen" || c.GetType().Name == "SceneLoadingScreen") && c is IUIScreenController s && s.IsVisible);
        }

        private static object Member(object owner, string name)
        {
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, all);
                if (f != null) return f.GetValue(owner);
                var p = t.GetProperty(name, all);
                if (p != null) return p.GetValue(owner);
            }
            return null;
        }
    }
}
