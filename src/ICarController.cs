/*
 * Declares what a car's controller supplies: minimum AI difficulty, control and jump input, and
 * teardown.
 */
using UnityEngine;

public interface ICarController
{
    int GetMinAIDifficulty();

    float GetControl();

    float GetJump(GameUI ui);

    void Destroy();
}
