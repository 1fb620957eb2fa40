/*
 * Game-state handler for the leaderboard: it shows the highscore panel on entry and hides it on
 * exit, and accepts entry only from the main menu.
 */
using UnityEngine;
using SynoRel;
using SynoRel.concurrent;

public class HighscoreState : GameFlowState<MainGameState>
    {
        public HighscoreState(GameStateMachine<MainGameState> stateMachine) : base(stateMachine)
        {
            instance = this;
        }

        public static HighscoreState instance { get; private set; }

        public override MainGameState gameState
        {
            get
            {
                return MainGameState.Highscore;
            }
        }

        public override void onEnter(StateParam param, MainGameState prevState)
        {
            Debug.Log("Entering: " + gameState + ", Previous State: " + prevState);

            if (prevState == MainGameState.MainMenu)
            {
                HighscoreScreen.instance.showPanel();
            }
            else
            {
                // Entry from any other state throws here and leaves the panel hidden, so callers
                // must route through the main menu.
                throw new System.InvalidOperationException("leaderboard can only be entered from MainMenuState!");
            }
        }

        public override void onExit(MainGameState nextState)
        {
            Debug.Log("Leaving: " + gameState);
            HighscoreScreen.instance.hidePanel();
        }
    }
