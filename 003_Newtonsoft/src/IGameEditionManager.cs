/// <summary>
/// Holds the active edition, its difficulty and level manager; ChangeActiveEdition switches edition
/// and difficulty.
/// </summary>
public interface IGameEditionManager
{
    GameEdition ActiveEdition { get; }
    int ActiveDifficulty { get; }
    ILevelManager ActiveLevelManager { get; }
    void ChangeActiveEdition(GameEdition edition, int difficulty);
    void SetupManager(GameEditionManagerSetupInfo info);
}
