/*
 * Unity component that, on Awake, loads the UI root and then each panel prefab, binding every
 * panel to its singleton controller by name. Reading each instance here is what first constructs
 * those singletons, so their element wiring runs during this step.
 */
using FennoBex;
using FennoBex.loader;
using UnityEngine;

public class UILoader : MonoBehaviour
{
    private void Awake()
    {
        UIController.instance.loadRoot("UI/UI Parent");

        UIController.instance.loadPanel("UI/MainMenuUI");
        // The name passed to attachUI matches the last part of the load path just before it; each
        // pair below follows the same pattern.
        UIController.instance.attachUI("MainMenuUI", MainMenuUI.instance);

        UIController.instance.loadPanel("UI/TutorialUI");
        UIController.instance.attachUI("TutorialUI", TutorialUI.instance);

        UIController.instance.loadPanel("UI/GameUI");
        UIController.instance.attachUI("GameUI", GameUI.instance);

        UIController.instance.loadPanel("UI/ResultUI");
        UIController.instance.attachUI("ResultUI", ResultUI.instance);

        UIController.instance.loadPanel("UI/HighscoreScreen");
        UIController.instance.attachUI("HighscoreScreen", HighscoreScreen.instance);

        UIController.instance.loadPanel("UI/DevOptionScreen");
        UIController.instance.attachUI("DevOptionScreen", DevOptionScreen.instance);

        UIController.instance.loadPanel("UI/TestScreen");
        UIController.instance.attachUI("TestScreen", TestScreen.instance);
    }
}
