/*
 * Runs a king-of-the-hill round: one player car faces AI enemies that spawn on a timer, and each
 * enemy helmet smashed scores a point. Update counts spawnTimer down and calls SpawnEnemy, which
 * picks a clear spawn point and loads an enemy whose car and helmet come from GetEnemyCar and
 * GetEnemyHelmet. HandleHits turns AI helmet hits into score, statistics, difficulty and mission
 * progress, and ends the round when the player's own helmet is hit. Statistics, high scores and
 * coin rewards are written to the player data and saved through the game manager.
 */
using System.Collections.Generic;
using Serializer;
using UnityEngine;
using Mission = Serializer.Mission;

public class KothScene : BaseScene
{
    int score;
    float spawnTimer;
    /// <summary>
    /// Enemies loaded this round, including the opening one from RestartRound; SpawnEnemy compares
    /// it against spawnEnemies to cap spawning.
    /// </summary>
    float _enemiesSpawned;
    /// <summary>
    /// Seconds until the next spawn once only one car remains, set in HandleHits.
    /// </summary>
    float noOpponentsLeftSpawnDelay = 1;

    protected override void Update()
    {
        base.Update();

        if (!roundOver)
        {
            spawnTimer -= Time.deltaTime;

            // A mission's custom interval caps the running timer, so a timer started from a longer
            // round interval is cut down at once rather than waited out.
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.useCustomSpawnInterval && spawnTimer > _gman.currentMission.customSpawnInterval)
            {
                spawnTimer = _gman.currentMission.customSpawnInterval;
            }

            if (spawnTimer <= 0)
            {
                if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.useCustomSpawnInterval)
                {
                    spawnTimer = _gman.currentMission.customSpawnInterval;
                }
                else
                {
                    spawnTimer = _roundSettings.spawnInterval;
                }

                SpawnEnemy();
            }

            // A completed mission ends the round as a win on the next Update.
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.completed)
            {
                OnPlayerScored(1, 0, true);
                EndRound(true);
            }
        }
    }

    protected override void RestartRound()
    {
        base.RestartRound();
        score = 0;
        _enemiesSpawned = 0;

        var player1CarID = _gman.matchSettings.p1Car;
        var player1Helmet = _gman.matchSettings.p1Helmet;
        var player1AIOn = _gman.matchSettings.p1AIOn;
        LoadCar(player1CarID, player1Helmet, 1, player1AIOn, mapScript.SpawnPositionP1);

        // A spawnEnemies of 0 skips the opening enemy; SpawnEnemy still applies its own cap
        // afterwards.
        if (_roundSettings.spawnEnemies != 0)
        {
            LoadCar(GetEnemyCar(), GetEnemyHelmet(), 2, true, mapScript.SpawnPositionP2);
            _enemiesSpawned += 1;
        }

        _gman.EveryplayManager.ResetMetaData();
        _gman.EveryplayManager.metadata.car1Id = cars[0].id;
        _gman.EveryplayManager.metadata.levelId = mapScript.id;

        // cars[0] is the player car loaded above.
        _gman.PlayerData.statistics.IncreasePlayTimesToCar(cars[0].id);

        spawnTimer = _roundSettings.spawnInterval;
    }

    protected override void HandleHits()
    {
        if (_aiHelmetsHit.Count > 0)
        {
           Statistics stats = _gman.PlayerData.statistics;

           foreach (GameObject helmet in _aiHelmetsHit)
           {
               var car = helmet.transform.parent.gameObject;

               RemoveCar(car, 1f);

               // In missions won by collecting items, kills leave score unchanged, but they still
               // count toward statistics, difficulty and specific-kill conditions.
               if (_gman.currentMission == null || _gman.currentMission.roundSettingsOverride == null || !_gman.currentMission.roundSettingsOverride.winByCollectingItems)
               {
                   score++;
                   OnPlayerScored(1, score, false);
               }


               stats.HelmetSmashed++;
               Debug.Log("stats added: 1 helmet smashed");

               if (helmet.GetComponent<HelmetBehavior>().helmetID == 25)
               {
                   stats.UnicornsKilled++;
                   Debug.Log("stats added: unicorn killed");
               }

               // In-round difficulty rises by one per kill while the round runs, up to 10.
               if (!roundOver && _currentGameDifficulty < 10)
               {
                   _currentGameDifficulty += 1;
                   Debug.Log("Current game difficulty set to " + _currentGameDifficulty);
               }

               SetMissionEndConditionUpTo(Mission.EndConditionType.KothScore, score);

               if (!roundOver)
               {
                   // A scoreToEndGame of 0 or less disables the score limit.
                   if (_roundSettings.scoreToEndGame > 0 && score >= _roundSettings.scoreToEndGame)
                   {
                       OnPlayerScored(2, 0, true);
                       EndRound(true);
                   }
               }

               if (_gman.currentMission != null && _gman.currentMission.active)
               {
                   if (_gman.currentMission.specificHelmetToKill > 0 || _gman.currentMission.specificCarToKill > 0)
                   {
                       HelmetBehavior helmetScript = helmet.GetComponent<HelmetBehavior>();
                       CarBehavior carScript = car.GetComponent<CarBehavior>();

                       // The roundOver checks keep one kill from ending the round twice when both
                       // the helmet and the car match the mission target.
                       if (!roundOver && helmetScript.helmetID == _gman.currentMission.specificHelmetToKill)
                       {
                           _gman.currentMission.IncreaseConditionTypeBy(Mission.EndConditionType.KillSpecificEnemy, 1);
                           OnPlayerScored(2, 0, true);
                           EndRound(true);
                       }

                       if (!roundOver && carScript.id == _gman.currentMission.specificCarToKill)
                       {
                           _gman.currentMission.IncreaseConditionTypeBy(Mission.EndConditionType.KillSpecificEnemy, 1);
                           OnPlayerScored(2, 0, true);
                           EndRound(true);
                       }
                   }
               }
           }

           _gman.SaveGame();

           // When cars holds a single entry, the next spawn is brought forward to
           // noOpponentsLeftSpawnDelay seconds.
           if (cars.Count == 1)
           {
               spawnTimer = noOpponentsLeftSpawnDelay;
           }
            
           AudioManager.Instance.PlayRandomFXOneShot(new string[] { "crowd_cheer", "crowd_cheer2", "crowd_cheer3" }, 0.3f, 1.0f);
        }

        if (_aiHelmetsHit.Count > 0 && _roundSettings.suddenDeathResets)
        {
            // Any AI kill pushes sudden death back when the round settings allow resets.
            mapScript.RetractSuddenDeath(false);
            _suddenDeathTimer = _roundSettings.suddenDeathResetTime;
        }

        if (_helmet1Hit)
        {
            OnPlayerScored(2, 0, true);
            mapScript.StopSuddenDeath();

            // With no kills the round ends as a loss and statistics are recorded here; any kill
            // makes it a win.
            if (score == 0)
            {
                UpdatePlayerStatistics();
                EndRound(false);
            }
            else
            {
                EndRound(true);
            }

            _gman.EveryplayManager.metadata.winner = 2;

            // Persistent difficulty: no kills lowers it by one but not below 1, two or more kills
            // raise it by one but not above 10, and exactly one kill leaves it unchanged.
            if (score < 1 && _gman.PlayerData.gameDifficulty > 1)
            {
                _gman.PlayerData.gameDifficulty -= 1;
            }
            else if (score >= 2 && _gman.PlayerData.gameDifficulty < 10)
            {
                _gman.PlayerData.gameDifficulty += 1;
            }

            Debug.Log("Game difficulty set to " + _gman.PlayerData.gameDifficulty);

            _gman.PlayerData.statistics.HelmetSmashed++;
            Debug.Log("stats added: 1 helmet smashed");
            _gman.SaveGame();
        }
    }

    int GetEnemyCar()
    {
        var mission = _gman.currentMission;
        if (mission != null && mission.active)
        {
            // An empty carPoolP2 returns 0 before the alternative pool is checked, so the
            // alternative pool is used only alongside a non-empty carPoolP2.
            if (mission.carPoolP2 == null || mission.carPoolP2.Count == 0)
            {
                return 0;
            }

            if (mission.summonP2CarsAndHelmetsInOrder && mission.carPoolP2 != null && mission.carPoolP2.Count > 0)
            {
                // p2PoolIndex is read here but advanced in GetEnemyHelmet. Both call sites pass
                // GetEnemyCar() before GetEnemyHelmet(), and C# evaluates arguments left to right,
                // so car and helmet share one index. Past the end the last entry repeats: a count
                // of 3 with index 5 uses index 2.
                return (int)mission.carPoolP2[Mathf.Min(mission.carPoolP2.Count - 1, mission.p2PoolIndex)];
            }

            if (mission.useAlternativeCarPool && mission.alternativeCarPoolP2 != null && mission.alternativeCarPoolP2.Count > 0)
            {
                return (int)mission.alternativeCarPoolP2[Random.Range(0, mission.alternativeCarPoolP2.Count)];
            }

            return (int)mission.carPoolP2[Random.Range(0, mission.carPoolP2.Count)];
        }

        return 0;
    }

    int GetEnemyHelmet()
    {
        var mission = _gman.currentMission;
        if (mission != null && mission.active)
        {
            if (mission.helmetPoolP2 != null && mission.helmetPoolP2.Count > 0)
            {
                if (mission.summonP2CarsAndHelmetsInOrder)
                {
                    return (int)mission.helmetPoolP2[Mathf.Min(mission.helmetPoolP2.Count - 1, mission.p2PoolIndex++)];
                }

                return (int)mission.helmetPoolP2[Random.Range(0, mission.helmetPoolP2.Count)];
            }
        }

        return 0;
    }

    void SpawnEnemy()
    {
        // A negative spawnEnemies means no cap. Once the cap is reached, spawning continues only
        // for an active mission using the alternative car pool.
        if (_roundSettings.spawnEnemies >= 0 && _enemiesSpawned >= _roundSettings.spawnEnemies)
        {
            if (_gman.currentMission == null || !_gman.currentMission.active || !_gman.currentMission.useAlternativeCarPool)
            {
                return;
            }
        }

        List<Vector3> spawnPositions = new List<Vector3>();

        // Bit mask of the three layers a spawn point must be clear of.
        int checkLayer = 1 << LayerMask.NameToLayer("Cars") | 
            1 << LayerMask.NameToLayer("Helmets") |
            1 << LayerMask.NameToLayer("FloatingVehicle");

        foreach (Vector3 spawnPosition in mapScript.GetFreeSpawnPositions())
        {
            // When spawning above the player is allowed, only a 50-unit circle around the point
            // must be empty. Otherwise a box 60 units wide, running from 30 above the point to
            // 1500 below it, must be empty, so nothing may lie in the column beneath.
            if (mapScript.allowSpawningAbovePlayer)
            {
                if (Physics2D.OverlapCircleAll(spawnPosition, 50f, checkLayer).Length == 0)
                {
                    spawnPositions.Add(spawnPosition);
                }
            }
            else
            {
                //Is player in the way?
                if (Physics2D.OverlapAreaAll(new Vector2(spawnPosition.x - 30f, spawnPosition.y + 30f), new Vector2(spawnPosition.x + 30f, spawnPosition.y - 1500f), checkLayer).Length == 0)
                {
                    spawnPositions.Add(spawnPosition);
                }
            }
        }

        // With no clear point the spawn is retried in 1 second. If at most one car is in play, the
        // sudden-death timer is also reset, reported through OnSuddenDeathTimerTick, and sudden
        // death is retracted.
        if (spawnPositions.Count == 0)
        {
            spawnTimer = 1.0f;

            if (cars.Count <= 1)
            {
                _suddenDeathTimer = _roundSettings.suddenDeathResetTime;
                OnSuddenDeathTimerTick(Mathf.FloorToInt(_suddenDeathTimer));
                mapScript.RetractSuddenDeath(true);
            }
            return;
        }

        // Counted only once a spawn point was found.
        _enemiesSpawned++;
        int randomPos = Random.Range(0, spawnPositions.Count);

        LoadCar(GetEnemyCar(), GetEnemyHelmet(), 2, true, spawnPositions[randomPos]);
    }


    protected override void UpdatePlayerStatistics()
    {
        base.UpdatePlayerStatistics();

        Serializer.Statistics stats = _gman.PlayerData.statistics;

        stats.GamesPlayed1PKot++;

        // Running mean updated after the counter: 3 earlier games averaging 4 plus a new score of
        // 8 give (3 * 4 + 8) / 4 = 5.
        stats.KotAverageScore = ((stats.GamesPlayed1PKot - 1) * (stats.KotAverageScore) + score) / stats.GamesPlayed1PKot;

        // High scores are kept outside missions and in missions that allow them.
        if (_gman.currentMission == null || !_gman.currentMission.active || _gman.currentMission.allowsHighScore)
        {
            if (_gman.GetKothHighScoreForLevel(mapScript.id) < score)
            {
                _gman.SetKothHighScoreForLevel(mapScript.id, score);
            }
        }

        Debug.Log("updated stats for king of the hill");
        _gman.SaveGame();
    }

    protected override void EndGame()
    {
        base.EndGame();

        // One coin plus one for each threshold the score reaches, then multiplied. Before the
        // multiplier, score 0 gives 1, score 2 gives 2, score 12 gives 5, and 20 or more gives 7.
        int reward = 1;
        int[] scoreToCoinMapping = { 1, 3, 5, 10, 15, 20 }; //Get this amount of coins for score higher or equal to the number, e.g. 2 score --> 3 coins;

        foreach (int i in scoreToCoinMapping)
        {
            if (score >= i)
            {
                reward++;
            }
        }

        reward *= _gman.GetRewardMultiplier();
        _gman.PlayerData.coins += reward;
        _gman.SaveGame();
    }
}
