/*
 * Singleton result panel showing the last run's score and coins and taking a player name; its home
 * button records the score in the local leaderboard and returns to the main menu.
 */
using GameResources;
using SynoRel;
using SynoRel.concurrent;
using SynoRel.observable;
using FennoBex.UI;
using UnityEngine;

using ValueChanged = System.Action<object, object>;

public class ResultUI : UIPanelElement
{
    private static ResultUI _instance;
    public static ResultUI instance
    {
        get
        {
            return _instance ?? (_instance = new ResultUI());
        }
    }

    public void SetScore(int score)
    {
        this[scoreText] = score;
        // The score is kept in a field as well as on the panel because the home button reads it
        // later when saving.
        this.score = score;
    }

    public void SetCoin(int coin)
    {
        this[coinText] = coin;
        this.coin = coin;
    }

    int score;
    int coin;

    private ResultUI()
    {
        this.attachSubMap(input, "nameInput");

        this.attachSubMap(homeButton, "homeButton");
        homeButton.setLeftClick(new Procedure(delegate {
            var name = string.IsNullOrEmpty(input.currentValue) ? "Guest" : input.currentValue;
            Debug.Log("Name: " + name);

            // Saves the last value given to SetScore, which stays 0 if no score has been set since
            // the panel was created.
            LeaderboardIO.AddScore(new LeaderboardUtility.Score(name, score));
            MainGameStateController.instance.gotoMainMenu();
        }));
    }

    ButtonElement homeButton = new ButtonElement();
    ValueInputElement input = new ValueInputElement();

    const string scoreText = "scoreText";
    const string coinText = "coinText";
}
