/// <summary>
/// Onboarding phases stored in PlayerData.gamePhase, in the order the menus step through them.
/// Intro is 0, the phase a new game starts in.
/// </summary>
public enum GamePhase
{
    Intro,
    IntroItemLevelOne,
    IntroItemLevelOneColorClosed,
    MissionOneSkip,
    Hockey,
    League
}
