/*
 * Builds a singleton debug panel whose sliders and toggles write tuning values straight into
 * shared game settings while play is paused. GameUI's option button pauses the game manager and
 * shows this panel. The back button here hides it and unpauses the same manager, reached through
 * DungeonGameState.instance.gameMain, so that state must hold a live GameMain whenever the panel
 * is used. Each slider maps its raw value through the same curve before storing it.
 */
using SELVARIA;
using SynoRel.concurrent;
using SynoRel.observable;
using FennoBex.UI;
using UnityEngine;

using ValueChanged = System.Action<object, object>;

public class DevOptionScreen : UIPanelElement
{
    private static DevOptionScreen _instance;
    public static DevOptionScreen instance
    {
        get
        {
            // Created on first access and reused afterwards; the private constructor keeps other
            // code from making a second panel.
            return _instance ?? (_instance = new DevOptionScreen());
        }
    }

    private DevOptionScreen()
    {
        this.attachSubMap(climaxSlider, "climaxPerSecond");
        climaxSlider.setSliderValue(DifficultyModifiers.defaultModifier);
        climaxSlider.onSliderChanged = delegate (float val) {
            // Values below 1 pass through unchanged and values from 1 up are squared, so both
            // sides meet at 1: 0.5 stays 0.5, 1 gives 1, 2 gives 4. Every slider below repeats
            // this mapping and shows the mapped value, not the raw position.
            float modifier = (val < 1) ? val : Mathf.Pow(val, 2);
            DifficultyModifiers.instance.ModifyStaminaCost(modifier);
            climaxSlider[sliderValueText] = modifier;
        };


        this.attachSubMap(climaxDecaySlider, "climaxDecay");
        climaxDecaySlider.setSliderValue(DifficultyModifiers.defaultModifier);
        climaxDecaySlider.onSliderChanged = delegate (float val) {
            float modifier = (val < 1) ? val : Mathf.Pow(val, 2);
            DifficultyModifiers.instance.ModifyStaminaRegen(modifier);
            climaxDecaySlider[sliderValueText] = modifier;
        };


        this.attachSubMap(coinPerSecond, "coinPerSecond");
        coinPerSecond.setSliderValue(DifficultyModifiers.defaultModifier);
        coinPerSecond.onSliderChanged = delegate (float val) {
            float modifier = (val < 1) ? val : Mathf.Pow(val, 2);
            DifficultyModifiers.instance.ModifyCoinPerSecond(modifier);
            coinPerSecond[sliderValueText] = modifier;
        };


        this.attachSubMap(scorePerSecond, "scorePerSecond");
        scorePerSecond.setSliderValue(DifficultyModifiers.defaultModifier);
        scorePerSecond.onSliderChanged = delegate (float val) {
            float modifier = (val < 1) ? val : Mathf.Pow(val, 2);
            DifficultyModifiers.instance.ModifyScorePerSecond(modifier);
            scorePerSecond[sliderValueText] = modifier;
        };


        this.attachSubMap(diffModifier, "diffModifier");
        diffModifier.setSliderValue(DifficultyModifiers.defaultModifier);
        diffModifier.onSliderChanged = delegate (float val) {
            float modifier = (val < 1) ? val : Mathf.Pow(val, 2);
            // Unlike the other sliders, this one sets a static field directly instead of going
            // through DifficultyModifiers.
            MathFap.climbSpeedModifier = modifier;
            diffModifier[sliderValueText] = modifier;
        };

        this.attachSubMap(deathOnClimax, "deathOnClimax");
        // The toggles only log and store flags on GameStandard; they take effect only where those
        // flags are read.
        deathOnClimax.onToggle = delegate (bool toggle) { Debug.Log("deathOnClimax: " + toggle); GameStandard.deathOnClimax = toggle; };

        this.attachSubMap(deathOnTurnOff, "deathOnTurnOff");
        deathOnTurnOff.onToggle = delegate (bool toggle) { Debug.Log("deathOnTurnOff: " + toggle); GameStandard.deathOnTurnOff = toggle; };
        
        this.attachSubMap(backButton, "backButton");

        backButton.setLeftClick(new Procedure(
            delegate ()
        {
            hidePanel();

            // Clears the pause set by GameUI's option button; hiding the panel without this would
            // leave gameplay paused.
            DungeonGameState.instance.gameMain.manager.paused = false;
        }));
    }
    
    /// <summary>
    /// Field initializers run before the constructor body, so these elements already exist when the
    /// constructor attaches and wires them.
    /// </summary>
    SliderElement climaxSlider = new SliderElement();
    SliderElement climaxDecaySlider = new SliderElement();
    SliderElement coinPerSecond = new SliderElement();
    SliderElement scorePerSecond = new SliderElement();

    SliderElement diffModifier = new SliderElement();

    ToggleElement deathOnClimax = new ToggleElement();
    ToggleElement deathOnTurnOff = new ToggleElement();

    ButtonElement backButton = new ButtonElement();
    
    const string sliderValueText = "valueText";

    private void Init()
    {
        
    }
}
