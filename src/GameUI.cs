/*
 * Singleton in-game HUD showing score, coin count, a stamina bar and a difficulty value, with
 * buttons back to the main menu and into the dev option panel. DungeonGameState resets and shows
 * it on entry and hides it on exit.
 */
using SynoRel;
using SynoRel.concurrent;
using FennoBex;
using FennoBex.loader;
using FennoBex.UI;
using GameResources;
using UnityEngine;

using ValueChanged = System.Action<object, object>;

public class GameUI : UIPanelElement
{
    private static GameUI _instance;
    public static GameUI instance
    {
        get
        {
            return _instance ?? (_instance = new GameUI());
        }
    }
    
    public void SetScore(int score)
    {
        // Score and coins are stored as text under keys the panel binds to; SetDiff below stores
        // the raw float instead.
        this[scoreText] = score.ToString();
    }

    public void SetCoin(int coin)
    {
        this[coinText] = coin.ToString();
    }

    public void SetStamina(float val)
    {
        staminaSlider.setSliderValue(val);
    }
    
    public void ResetUI()
    {
        SetCoin(0);
        SetScore(0);
        // Stamina starts full at 1, the same value the constructor sets.
        SetStamina(1f);
    }

    public void SetDiff(float val)
    {
        this[diffText] = val;
    }

    private GameUI()
    {
        this.attachSubMap(backButton, "backButton");
        this.attachSubMap(optionButton, "testButton");

        backButton.setLeftClick(new Procedure(delegate () { MainGameStateController.instance.gotoMainMenu(); }));
        // Pauses the running game before showing DevOptionScreen, whose back button undoes the
        // pause; this needs DungeonGameState to hold a GameMain.
        optionButton.setLeftClick(new Procedure(delegate () { Debug.Log("Option");

            DungeonGameState.instance.gameMain.manager.paused = true;

            DevOptionScreen.instance.showPanel();
        }));

        this.attachSubMap(staminaSlider, "climaxSlider");

        SetStamina(1f);
    }

    ButtonElement backButton = new ButtonElement();
    SliderElement staminaSlider = new SliderElement();
    ButtonElement optionButton = new ButtonElement();

    const string scoreText = "scoreText";
    const string coinText = "coinText";
    const string diffText = "diffText";
}
