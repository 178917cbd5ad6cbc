/// <summary>
/// Race stages used by RaceManager, CarTracker state and RTM_Menu.
/// </summary>
public enum RaceState
{
    LOBBYROOM,
    PRE_START,
    COUNTDOWN,
    RACING,
    FINISHED
}
