/*
 * Describes one theme: its name, optional car, helmet and level pools, the car size that tunes
 * enemy counts and timers, and collectable settings.
 */
using UnityEngine;
using System.Collections;


public class SuperstarMissionTheme : MonoBehaviour
{
    public enum CarSize
    {
        TINY,
        SMALL,
        NORMAL,
        BIG,
        HUGE,
        GIANT,
    }

    public string name;

    public ArrayList carPool;
    public ArrayList helmetPool;
    public ArrayList levelPool;
    public bool forcedLevelPool;
    public CarSize carSize;

    public string collectableLayout;
    public int maxAmountOfCollectables;
    public bool epic;
}
