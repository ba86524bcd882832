/// <summary>
/// Identifies each car by a fixed number from 1 to 12; the members are declared out of numeric
/// order.
/// </summary>
public enum CarID
{
    motocross2 = 1,

    soccerplayer = 10,

    tiger = 11,

    basketballplayer = 12,

    sportscar = 2,

    monster = 3,

    offroad_sheriff = 4,

    formula = 5,

    tank = 6,

    quadknight = 7,

    hockeyguy = 8,

    rhino = 9
}
