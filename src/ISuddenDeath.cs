/*
 * Declares a sudden-death effect's invoke, retract, stop and reset, its type, and which of the
 * given spawn positions it leaves free.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISuddenDeath
{
    void Invoke();

    void Retract(bool fastRetract);

    void Stop();

    void Reset();

    List<Vector3> GetFreeSpawnPositions(List<Vector3> positions);

    Utils.SuddenDeathType GetSuddenDeathType();
}
