using System.Collections.Generic;

namespace SynoRel {

/// <summary>
/// What a state change hands on to the next state.
/// </summary>
public class StateParam { }

/// <summary>
/// One state of a GameStateMachine; it joins its machine under its gameState when built.
/// </summary>
public abstract class GameFlowState<T> {
	protected GameStateMachine<T> stateMachine;

	protected GameFlowState(GameStateMachine<T> stateMachine) {
		this.stateMachine = stateMachine;
		stateMachine.addState(this);
	}

	public abstract T gameState { get; }

	public abstract void onEnter(StateParam param, T prevState);

	public abstract void onExit(T nextState);
}

public class GameStateMachine<T> {
	private Dictionary<T, GameFlowState<T>> states = new Dictionary<T, GameFlowState<T>>();
	private GameFlowState<T> current;

	internal void addState(GameFlowState<T> state) {
		states[state.gameState] = state;
	}

	/// <summary>
	/// The current state's onExit(next), then the next state's onEnter(param, previous). The
	/// first change has no state to leave, and hands on the default value as previous.
	/// </summary>
	public void changeState(T next, StateParam param) {
		var previous = current;
		var nextState = states[next];
		if (previous != null) {
			previous.onExit(next);
		}
		current = nextState;
		nextState.onEnter(param, previous != null ? previous.gameState : default(T));
	}
}
}
