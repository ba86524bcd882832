/*
 * Counts a coin label up to the current coin total. It starts at the total minus the added amount,
 * steps upward every 0.05 seconds for about two seconds, and then shows the exact total.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NumberAdditionCounterAnimation : MonoBehaviour
{
    public Text text;

    private float time;
    private int tempValue;

    public void PlayAnimation(int number, bool animate = true)
    {
        tempValue = SingletonBase<GameManager>.Instance.PlayerData.coins - number;
        text.text = tempValue.ToString();
        StartCoroutine(NumberAnimation(number));
    }

    private IEnumerator NumberAnimation(int coins)
    {
        time = 2f;
        int steps = 40;
        // Integer division drops the remainder, so 95 coins over 40 steps gives 2 per step, and
        // amounts below 40 give 0; the final line corrects the shown value.
        int incr = coins / steps;

        while (time > 0)
        {
            tempValue += incr;
            text.text = tempValue.ToString();
            time -= 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
        text.text = SingletonBase<GameManager>.Instance.PlayerData.coins.ToString();
    }
}
