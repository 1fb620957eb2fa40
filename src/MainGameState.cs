/// <summary>
/// The game's top-level states, used as keys of its state machine.
/// </summary>
public enum MainGameState {
    MainMenu,
    Tutorial,
    Game,
    Result,
    Highscore,
    Testing
}
