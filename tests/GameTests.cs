/*
 * Drives the game end to end through GameHost. Start rebuilds the UI and state controller and
 * clears PlayerPrefs, Tap and Send fire a panel's widget callbacks and run a frame, and Value and
 * Shown read the panels back. Play adds the menu and tutorial steps, so most tests begin inside a
 * run, and EndRun forces the Result state with a given score. Assertions cover visible panels, the
 * active scene, HUD and result texts, and what reaches PlayerPrefs and the leaderboard file. Tests
 * that read the leaderboard delete leaderboard.txt first, because Start does not touch it.
 */
using System;
using System.IO;
using System.Linq;
using GameResources;
using LeaderboardUtility;
using SELVARIA;
using SynoRel.observable;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The play button only shows TutorialUI. Selecting the tutorial's back panel is what
        /// enters the Game scene with GameUI alone visible, as the second test checks.
        /// </summary>
        static void Play()
        {
            Start();
            Tap("MainMenuUI", "playButton");
            Send("TutorialUI", "backPanel.onSelect");
        }

        /// <summary>
        /// Switches the state machine straight to Result instead of finishing a run. It then runs
        /// one frame so the panel switch and its side effects, such as the interstitial request,
        /// have happened before the caller asserts.
        /// </summary>
        static void EndRun(int score)
        {
            MainGameStateController.instance.stateMachine.changeState(MainGameState.Result, new ResultParam(score));
            Application.RunFrame();
        }

        /// <summary>
        /// Flattens the list into "name:score" strings. A padding row has an empty name and a score
        /// of 0, so it reads ":0".
        /// </summary>
        static string[] Rows()
        {
            var rows = (Seq<ScoreRow>)Value("HighscoreScreen", "highscoreList.items");
            return rows.asEnumerable().Select(r => r["nameText"] + ":" + r["scoreText"]).ToArray();
        }

        /// <summary>
        /// Checks seven panels in a fixed order, so assertions compare an exact, ordered list.
        /// Panel uses First, so a name missing under UI Parent throws instead of counting as
        /// hidden.
        /// </summary>
        static string[] ShownPanels()
        {
            return new[] { "MainMenuUI", "TutorialUI", "GameUI", "ResultUI", "HighscoreScreen", "DevOptionScreen", "TestScreen" }.Where(Shown).ToArray();
        }

        [Fact]
        public void StartShowsTheMenuWithTheVersion()
        {
            Start();
            Assert.Equal(new[] { "MainMenuUI" }, ShownPanels());
            Assert.Equal(Application.version, Value("MainMenuUI", "verText"));
            // Callbacks exist on hidden panels too: TestScreen's login button is wired before that
            // screen is ever shown.
            Assert.NotNull(Panel("TestScreen").getCallback("loginButton.onLeftClick"));
        }

        [Fact]
        public void PlayGoesThroughTheTutorialIntoTheGameScene()
        {
            Play();
            Assert.Equal(new[] { "GameUI" }, ShownPanels());
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.NotNull(DungeonGameState.instance.gameMain);
            // Start cleared PlayerPrefs, so this single play leaves the game counter at 1.
            Assert.Equal(1, PlayerPrefsWrapper.GetGameCounter());
            Assert.Equal("0", Value("GameUI", "scoreText"));
            Assert.Equal("0", Value("GameUI", "coinText"));
            Assert.Equal(1f, Value("GameUI", "climaxSlider.value"));
        }

        [Fact]
        public void HudShowsItsValuesAndBackCleansTheRunUp()
        {
            Play();
            GameUI.instance.SetScore(42);
            GameUI.instance.SetCoin(7);
            // Stamina shows on climaxSlider, not on a widget of its own. diffText holds the float
            // itself, while the score and coin texts are strings.
            GameUI.instance.SetStamina(0.25f);
            GameUI.instance.SetDiff(3f);
            Assert.Equal("42", Value("GameUI", "scoreText"));
            Assert.Equal("7", Value("GameUI", "coinText"));
            Assert.Equal(0.25f, Value("GameUI", "climaxSlider.value"));
            Assert.Equal(3f, Value("GameUI", "diffText"));

            // Opening dev options pauses the run at timeScale 0. The back press must therefore
            // also restore timeScale to 1 and drop the GameMain reference as it returns to the
            // Intermission scene.
            Tap("GameUI", "testButton");
            Tap("GameUI", "backButton");
            Assert.Equal(new[] { "MainMenuUI" }, ShownPanels());
            Assert.Equal("Intermission", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(DungeonGameState.instance.gameMain);

            // Entered while the Game scene is already active: its GameMain is taken as it is.
            SceneManager.LoadScene("Game");
            // There is no Start call here, so the panels and controller left by the back press are
            // reused for a second run.
            Tap("MainMenuUI", "playButton");
            Send("TutorialUI", "backPanel.onSelect");
            Assert.NotNull(DungeonGameState.instance.gameMain);
            Tap("GameUI", "backButton");
            Assert.Equal("Intermission", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void DevOptionsPauseTheRunAndSetTheModifiers()
        {
            Play();
            Tap("GameUI", "testButton");
            Assert.True(DungeonGameState.instance.gameMain.manager.paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shown("DevOptionScreen"));

            foreach (var slider in new[] { "climaxPerSecond", "climaxDecay", "coinPerSecond", "scorePerSecond", "diffModifier" }) {
                // Each slider gets 2 and its label reads 4. Later in this test 0.5 reaches
                // staminaCost as 0.5, so the slider value is not scaled by one fixed factor.
                Send("DevOptionScreen", slider + ".onValueChanged", 2f);
                Assert.Equal(4f, Value("DevOptionScreen", slider + ".valueText"));
            }
            var modifiers = DifficultyModifiers.instance;
            // Slider names differ from what they set. In array order, climaxPerSecond sets
            // staminaCost, climaxDecay sets staminaRegen, and diffModifier sets
            // MathFap.climbSpeedModifier.
            Assert.Equal(new[] { 4f, 4f, 4f, 4f, 4f }, new[] { modifiers.staminaCost, modifiers.staminaRegen, modifiers.coinPerSecond, modifiers.scorePerSecond, MathFap.climbSpeedModifier });
            Send("DevOptionScreen", "deathOnClimax.onValueChanged", true);
            Send("DevOptionScreen", "deathOnTurnOff.onValueChanged", true);
            // The two toggles write static flags on GameStandard rather than fields of the screen.
            Assert.True(GameStandard.deathOnClimax && GameStandard.deathOnTurnOff);

            Tap("DevOptionScreen", "backButton");
            Assert.False(Shown("DevOptionScreen"));
            Assert.Equal(1f, Time.timeScale);
            Send("GameUI", "testButton.onLeftClick");
            // The screen is reopened with a raw Send to show that its sliders still write through
            // after a close.
            Send("DevOptionScreen", "climaxPerSecond.onValueChanged", 0.5f);
            Assert.Equal(0.5f, DifficultyModifiers.instance.staminaCost);
        }

        [Fact]
        public void ResultShowsTheScoreAndHomeSavesItUnderTheTypedName()
        {
            // LeaderboardIO keeps scores in this file across tests. Removing it makes the two
            // saves below the only entries.
            File.Delete(Path.Combine(Application.persistentDataPath, "leaderboard.txt"));
            Play();
            // Entering Result requests one interstitial. The count is read before the run ends so
            // that only this request is measured.
            int ads = AdMobManager.instance.interstitialRequests;
            EndRun(1200);
            Assert.Equal(ads + 1, AdMobManager.instance.interstitialRequests);
            Assert.Equal(new[] { "ResultUI" }, ShownPanels());
            Assert.Equal(1200, Value("ResultUI", "scoreText"));
            Send("ResultUI", "nameInput.onValueChanged", "Ada");
            // Home saves the typed name with the score and returns to the menu.
            Tap("ResultUI", "homeButton");
            Assert.Equal(new[] { "MainMenuUI" }, ShownPanels());

            // An empty name is saved as Guest; a Result not entered from Game keeps the old score.
            Send("MainMenuUI", "playButton.onLeftClick");
            Send("TutorialUI", "backPanel.onSelect");
            EndRun(50);
            Send("ResultUI", "nameInput.onValueChanged", "");
            Tap("ResultUI", "homeButton");
            Assert.Equal(new[] { "Ada:1200", "Guest:50" }, LeaderboardIO.LoadScore().Select(s => s.name + ":" + s.score));
            MainGameStateController.instance.stateMachine.changeState(MainGameState.Result, new ResultParam(99));
            Assert.Equal(50, Value("ResultUI", "scoreText"));
        }

        [Fact]
        public void HighscoresListSavedScoresHighestFirstPaddedTo20()
        {
            File.Delete(Path.Combine(Application.persistentDataPath, "leaderboard.txt"));
            Start();
            Tap("MainMenuUI", "highscoreButton");
            // With no leaderboard file, the list is still padded to 20 empty rows.
            Assert.Equal(Enumerable.Repeat(":0", 20), Rows());
            Tap("HighscoreScreen", "backButton");

            // Scores are added straight through LeaderboardIO and out of order. Reopening the
            // screen shows them highest first.
            foreach (var s in new[] { 300, 900, 100 }) LeaderboardIO.AddScore(new Score("P" + s, s));
            Tap("MainMenuUI", "highscoreButton");
            Assert.Equal(new[] { "P900:900", "P300:300", "P100:100" }.Concat(Enumerable.Repeat(":0", 17)), Rows());
            Tap("HighscoreScreen", "backButton");
            Assert.Equal(new[] { "MainMenuUI" }, ShownPanels());

            for (int i = 0; i < 22; i++) LeaderboardIO.AddScore(new Score("X", i));
            Tap("MainMenuUI", "highscoreButton");
            // Padding only fills up to 20 rows and does not cap the list: 3 saved plus 22 more
            // gives 25 rows.
            Assert.Equal(25, Rows().Length);
        }

        [Fact]
        public void HighscoresRefuseAnyPreviousStateButTheMenu()
        {
            Start();
            Tap("MainMenuUI", "playButton");
            // After the play button the state is the tutorial, not the menu, so gotoHighscores
            // throws and the screen stays hidden.
            Assert.Throws<InvalidOperationException>(() => MainGameStateController.instance.gotoHighscores());
            Assert.False(Shown("HighscoreScreen"));
        }

        [Fact]
        public void TestScreenLogsInSubmitsAndShowsMyHighscore()
        {
            Start();
            Tap("MainMenuUI", "highscoreButton");
            Assert.Equal("Unavailable", Value("HighscoreScreen", "scoreText"));
            Tap("HighscoreScreen", "backButton");
            Tap("MainMenuUI", "testButton");
            Assert.Equal(new[] { "TestScreen" }, ShownPanels());
            // Console output is captured so the test screen's highscore button can be checked by
            // what it prints. The finally block puts the real writer back even if a tap throws.
            var log = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(log);
            try {
                Tap("TestScreen", "highscoreButton");
                Tap("TestScreen", "loginButton");
                Tap("TestScreen", "highscoreButton");
                Tap("TestScreen", "submitScoreButton");
                Tap("TestScreen", "highscoreButton");
            } finally {
                Console.SetOut(stdout);
            }
            // The three highscore taps print one line each: before login, after login with nothing
            // submitted, and after the submit. Login and submit print nothing themselves. Trimming
            // removes carriage returns left by platform line endings.
            Assert.Equal(new[] { "Not logged in", "No score submitted", "Name: Sample Player, Score: 3000" },
                log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
            Tap("TestScreen", "backButton");
            Assert.Equal(new[] { "MainMenuUI" }, ShownPanels());
            Tap("MainMenuUI", "highscoreButton");
            Assert.Equal(3000, Value("HighscoreScreen", "scoreText"));
        }

        [Fact]
        public void PlayerSettingsKeepTheirValuesAndAreSavedOnFlush()
        {
            PlayerPrefs.DeleteAll();
            Assert.Equal(0.6f, PlayerPrefsWrapper.GetSFXVolume());
            Assert.Equal(0.6f, PlayerPrefsWrapper.GetMusicVolume());
            PlayerPrefsWrapper.SetMusicVolume(0.2f);
            Assert.Equal(0.2f, PlayerPrefsWrapper.GetMusicVolume());
            // isFirstTime is true only on its first call after a clear, so the call itself records
            // the first visit.
            Assert.True(PlayerPrefsWrapper.isFirstTime());
            Assert.False(PlayerPrefsWrapper.isFirstTime());
            Assert.Equal(0f, PlayerPrefsWrapper.GetTime());
            PlayerPrefsWrapper.SetTime(12.5f);
            Assert.Equal(12.5f, PlayerPrefsWrapper.GetTime());
            PlayerPrefsWrapper.IncrementGameCounter();
            PlayerPrefsWrapper.IncrementGameCounter();
            Assert.Equal(2, PlayerPrefsWrapper.GetGameCounter());
            PlayerPrefsWrapper.ResetGameCounter();
            Assert.Equal(0, PlayerPrefsWrapper.GetGameCounter());
            Assert.False(PlayerPrefsWrapper.PromptedForRating() || PlayerPrefsWrapper.hasRated());
            PlayerPrefsWrapper.SetPrompted();
            PlayerPrefsWrapper.SetRated();
            Assert.True(PlayerPrefsWrapper.PromptedForRating() && PlayerPrefsWrapper.hasRated());
            // Spending more than the balance returns false and takes nothing. With 5 awarded, 7
            // fails and 3 succeeds, leaving 2.
            Assert.False(PlayerPrefsWrapper.SpendCurrency(1));
            PlayerPrefsWrapper.AwardCurrency(5);
            Assert.False(PlayerPrefsWrapper.SpendCurrency(7));
            Assert.True(PlayerPrefsWrapper.SpendCurrency(3));
            Assert.Equal(2, PlayerPrefsWrapper.GetTotalCoins());
            // SetHighestScore returns whether the new score beat the stored one. The lower 5
            // leaves 10 in place.
            Assert.True(PlayerPrefsWrapper.SetHighestScore(10));
            Assert.False(PlayerPrefsWrapper.SetHighestScore(5));
            Assert.Equal(10, PlayerPrefsWrapper.GetHighestScore());

            PlayerPrefsWrapper.Flush();
            var saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
            // Flush writes the prefs to PlayerPrefs.txt with each key and value separated by a
            // tab.
            Assert.Contains("HIGHEST_SCORE\t10", saved);
        }
    }
}
