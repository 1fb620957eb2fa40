/*
 * Game-state handler for the testing screen, showing TestScreen on entry and hiding it on exit;
 * MainMenuUI's test button enters it and TestScreen's back button returns to the main menu.
 */
using UnityEngine;
using SynoRel;
using SynoRel.concurrent;

public class MethodTestState : GameFlowState<MainGameState>
{
    public MethodTestState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
    {
        instance = this;
    }

    public static MethodTestState instance { get; private set; }

    public override MainGameState gameState
    {
        get
        {
            return MainGameState.Testing;
        }
    }

    public override void onEnter(StateParam param, MainGameState prevState)
    {
        Debug.Log("Entering: " + gameState + ", Previous State: " + prevState);
        TestScreen.instance.showPanel();
    }

    public override void onExit(MainGameState nextState)
    {
        Debug.Log("Leaving: " + gameState);
        TestScreen.instance.hidePanel();
    }
}
