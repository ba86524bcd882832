/*
 * Sets the Image on the same object to the icon for a level theme.
 */
using UnityEngine;
using UnityEngine.UI;

public class SportThemeIconScript : MonoBehaviour {

    public Sprite RandomIcon, LockedIcon, IceHockeyIcon, FootballIcon, AmericanFootballIcon, GolfIcon,BasketballIcon;

    /// <summary>
    /// For the Random theme, randomTheme picks the icon: 0 and unknown codes show RandomIcon, codes
    /// -2 to -7 show a sport icon, and -6 and -7 both give BasketballIcon. For any other theme the
    /// theme itself picks the icon: Basketball and StreetBasketball share one icon, and any theme
    /// not listed gets LockedIcon.
    /// </summary>
    public void ChangeImage(Utils.LevelTheme theme,int randomTheme=0) {
        Sprite sprite = null;
        if(theme == Utils.LevelTheme.Random) {
            switch(randomTheme) {
                case 0:
                sprite = RandomIcon;
                break;
                case -2:
                sprite = FootballIcon;
                break;
                case -3:
                sprite = IceHockeyIcon;
                break;
                case -4:
                sprite = AmericanFootballIcon;
                break;
                case -5:
                sprite = GolfIcon;
                break;
                case -6:
                sprite = BasketballIcon;
                break;
                case -7:
                sprite = BasketballIcon;
                break;
                default:
                sprite = RandomIcon;
                break;
            }
        } else if(theme == Utils.LevelTheme.Icehockey) {
            sprite = IceHockeyIcon;
        } else if(theme == Utils.LevelTheme.Football) {
            sprite = FootballIcon;
        } else if(theme == Utils.LevelTheme.AmericanFootball) {
            sprite = AmericanFootballIcon;
        } else if(theme == Utils.LevelTheme.Golf) {
            sprite = GolfIcon;
        } else if(theme == Utils.LevelTheme.Basketball || theme==Utils.LevelTheme.StreetBasketball) {
            sprite = BasketballIcon;
        } else {
            sprite = LockedIcon;
        }
        // Runs for every branch, so a sprite field left empty leaves the Image with no sprite.
        GetComponent<Image>().sprite=sprite;
    }
}
