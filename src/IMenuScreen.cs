/// <summary>
/// Declares a menu screen's show and hide, its transitions to other menus, and its will and did
/// enter and exit hooks.
/// </summary>
public interface IMenuScreen
{
    void Show();

    void Hide();

    void TransitionToNextScreen(Utils.Menus toMenu);

    void TransitionToPreviousScreen();

    void WillEnterMenu();

    void WillExitMenu();

    void DidEnterMenu();

    void DidExitMenu();
}
