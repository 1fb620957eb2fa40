/*
 * Game-state handler for the main menu, which only shows the MainMenuUI panel on entry and hides
 * it on exit; the previous state is logged but does not change behaviour.
 */
using UnityEngine;
using SynoRel;
using SynoRel.concurrent;
public class MainMenuState : GameFlowState<MainGameState>
{
    public MainMenuState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
    {
        instance = this;
    }

    public static MainMenuState instance { get; private set; }

    public override MainGameState gameState
    {
        get
        {
            return MainGameState.MainMenu;
        }
    }

    public override void onEnter(StateParam param, MainGameState prevState)
    {
        Debug.Log("Entering: " + gameState + ", Previous State: " + prevState);
        MainMenuUI.instance.showPanel();
    }

    public override void onExit(MainGameState nextState)
    {
        Debug.Log("Leaving: " + gameState);
        
        MainMenuUI.instance.hidePanel();
    }
}
