/*
 * Describes one generated mission: the themes for player one, player two and the arena, its mode
 * and type, and the enemy, time and collectable values its type uses.
 */
using UnityEngine;
using System.Collections;

public class SuperstarMissionType : MonoBehaviour
{
    public string name;
    public ArrayList p1Themes;
    public ArrayList p2Themes;
    public ArrayList commonThemes;
    public Utils.GameMode gameMode;
    public SuperstarDataObjects.MissionTypes missionType;
    public string missionDescription;
    public int enemies;
    public int seconds;
    public int timeToSurvive;
    public int itemsToCollect;
    public bool epic;
    public bool useInvisibleHelmetForP2 = false;
    public string collectableLayout;
    public string collectableObject;
}
