/*
 * Game-state handler for the tutorial, showing TutorialUI on entry and hiding it on exit; it sits
 * between the main menu's play button and the game state.
 */
using SynoRel;
using SynoRel.concurrent;
using UnityEngine;

public class TutorialState : GameFlowState<MainGameState>
{
    public TutorialState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
    {
        instance = this;
    }

    public static TutorialState instance { get; private set; }

    public override MainGameState gameState
    {
        get
        {
            return MainGameState.Tutorial;
        }
    }

    public override void onEnter(StateParam param, MainGameState prevState)
    {
        Debug.Log("Entering: " + gameState);
        TutorialUI.instance.showPanel();
    }

    public override void onExit(MainGameState nextState)
    {
        Debug.Log("Leaving: " + gameState);
        TutorialUI.instance.hidePanel();
    }
}
