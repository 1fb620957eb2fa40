using System.Linq;
using FennoBex;
using SELVARIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Unity stand-in is one process-wide world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as its host does: the first scene's two objects, GameMain placed when the
    /// Game scene loads, frames run; widgets are stood in for through each panel's scope.
    /// </summary>
    public static class GameHost
    {
        static GameHost()
        {
            SceneManager.sceneLoaded += (scene, mode) => {
                if (scene.name == "Game") new GameObject("GameMain").AddComponent<GameMain>();
            };
        }

        public static void Start()
        {
            foreach (var name in new[] { "UI Parent", "UILoader", "MainGameStateController" }) {
                for (var go = GameObject.Find(name); go != null; go = GameObject.Find(name)) Object.Destroy(go);
            }
            SceneManager.LoadScene("Start");
            Time.timeScale = 1f;
            PlayerPrefs.DeleteAll();
            foreach (var p in new FennoBex.UI.UIPanelElement[] { MainMenuUI.instance, TutorialUI.instance, GameUI.instance, ResultUI.instance, HighscoreScreen.instance, DevOptionScreen.instance, TestScreen.instance }) p.hidePanel();

            new GameObject("UILoader").AddComponent<UILoader>();
            new GameObject("MainGameStateController").AddComponent<MainGameStateController>();
            Application.RunFrame();
        }

        public static AGUIPanel Panel(string name)
        {
            return GameObject.Find("UI Parent").transform.Cast<Transform>()
                .Select(t => t.GetComponent<AGUIPanel>()).First(p => p.panelName == name);
        }

        public static bool Shown(string name)
        {
            return Panel(name).gameObject.activeSelf;
        }

        public static object Value(string panel, string key)
        {
            return Panel(panel).getProperty(key);
        }

        /// <summary>
        /// What a widget does: calls its element's callback on the panel scope, then a frame runs.
        /// </summary>
        public static void Send(string panel, string key, object value = null)
        {
            Panel(panel).getCallback(key)(value);
            Application.RunFrame();
        }

        public static void Tap(string panel, string element)
        {
            Send(panel, element + ".onLeftClick");
        }
    }
}
