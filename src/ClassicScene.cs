/*
 * Runs a first-to-winLimit match between two cars. Each round respawns both cars from the match
 * settings and resets the recording metadata. HandleHits turns the helmet-hit flags into a point
 * for the other player and adjusts the AI difficulty. It then updates mission and statistics
 * counters, saves, writes the winner and scores into the metadata and ends the round. Scores last
 * across rounds and are cleared only by Retry. UpdatePlayerStatistics records 1P or 2P game
 * results from the final scores.
 */
using UnityEngine;
using Facebook.Unity;
using Serializer;
using EveryplaySample;

//Modify scoring and other rules objectives
public class ClassicScene : BaseScene
{
    /// <summary>
    /// Points per player for the whole match; RestartRound leaves them alone, so they carry from
    /// round to round until Retry.
    /// </summary>
    private int p1Score = 0;
    private int p2Score = 0;
    /// <summary>
    /// The match ends when a score becomes exactly equal to this; with 5, the fifth point for
    /// either player ends it.
    /// </summary>
    public int winLimit = 5;

    public override void Retry()
    {
        // The base retry runs first, and then both scores go back to zero for a fresh match.
        base.Retry();
        p1Score = 0;
        p2Score = 0;
    }

    protected override void RestartRound()
    {
        base.RestartRound();
        int p1CarIndex = _gman.matchSettings.p1Car;
        int p2CarIndex = _gman.matchSettings.p2Car;
        bool p1AIOn = _gman.matchSettings.p1AIOn;
        bool p2AIOn = _gman.matchSettings.p2AIOn;
        // P1 and P2 both load with -1 as the second argument, each at its own spawn point from the
        // map, with its AI flag from the match settings.
        LoadCar(p1CarIndex, -1, 1, p1AIOn, mapScript.SpawnPositionP1);
        LoadCar(p2CarIndex, -1, 2, p2AIOn, mapScript.SpawnPositionP2);

        int humanPlayers = 0;
        humanPlayers = _gman.matchSettings.p1AIOn ? 0 : 1;
        if (!_gman.matchSettings.p2AIOn) humanPlayers += 1;

        // Keeps track of game data
        _gman.EveryplayManager.ResetMetaData();
        _gman.EveryplayManager.metadata.car1Id = cars[0].id;
        // When there is no second car, or that slot is null, car2Id is stored as -1.
        if (cars.Count >= 2 && cars[1] != null)
        {
            _gman.EveryplayManager.metadata.car2Id = cars[1].id;
        }
        else
        {
            _gman.EveryplayManager.metadata.car2Id = -1;
        }
        _gman.EveryplayManager.metadata.levelId = mapScript.id;
    }

    protected void RestartRoundWithoutSpawning()
    {
        // Repeats the base restart but skips car loading and the metadata reset that RestartRound
        // does.
        base.RestartRound();
    }

    protected override void HandleHits()
    {
        // Returns early when neither helmet was hit, so no stats, save or round end happen in that
        // frame.
        if (!_helmet1Hit && !_helmet2Hit) return;

        bool matchEnded = false;
        // If both cars get hit in the same frame
        if (_helmet1Hit && _helmet2Hit) {
            // A simultaneous hit changes neither score and leaves matchEnded false, so a tie never
            // ends the match.
            OnPlayerScored(0, p2Score, matchEnded);
        }
        // If P1 got hit
        else if (_helmet1Hit)
        {
            p2Score++;
            // Example: with winLimit 5 and p2Score at 4, this hit makes it 5 and ends the match.
            matchEnded = p2Score == winLimit ? true : false;

            // Set difficulty down if AI enabled
            if( _gman.matchSettings.p2AIOn
            && _gman.PlayerData.gameDifficulty > 1 ){
                _gman.PlayerData.gameDifficulty--;
                Debug.Log("Game difficulty set to " + _gman.PlayerData.gameDifficulty );
            }

            // Add stat of you losing a round
            IncreaseMissionEndCondition(Mission.EndConditionType.LoseRounds, 1);

            if (matchEnded)
            {   // Add stat of you losing a game
                IncreaseMissionEndCondition(Mission.EndConditionType.LoseGames, 1);
            }

            OnPlayerScored(2, p2Score, matchEnded);
        }
        // If P2 got hit
        else if (_helmet2Hit)
        {
            p1Score++;
            matchEnded = p1Score == winLimit ? true : false;

            // Set difficulty up if AI enabled
            if (_gman.matchSettings.p2AIOn && _gman.PlayerData.gameDifficulty < 10)
            {
                _gman.PlayerData.gameDifficulty++;
                Debug.Log("Game difficulty set to " + _gman.PlayerData.gameDifficulty);
            }

            IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);

            if (matchEnded)
            {   // Add stat of you wining a game
                IncreaseMissionEndCondition(Mission.EndConditionType.WinGames, 1);
            }

            OnPlayerScored(1, p1Score, matchEnded);
        }

        Statistics playerStats = _gman.PlayerData.statistics;
        // The play count for P1's car rises on every hit that reaches this point, ties included.
        playerStats.IncreasePlayTimesToCar(cars[0].id);
        int carusedp2 = cars[1].id;
        if (_helmet1Hit && _helmet2Hit)
        {
            // if both collide at tha same time
            playerStats.HelmetSmashed += 2;
            Debug.Log("stats added: 2 helmets smashed");
            if (carusedp2 == 25)
            {
                playerStats.UnicornsKilled++;
                Debug.Log("stats added: unicorn killed");
            }
        }
        else if (_helmet1Hit)
        {
            playerStats.HelmetSmashed++;
            Debug.Log("stats added: 1 helmet smashed");
            // A nemesis kill is recorded only against an AI P2, keyed by P2's car id.
            if (_gman.matchSettings.p2AIOn)
            {
                playerStats.AddKillToNemesis(cars[1].id);
                Debug.Log("nemesis kill added: " + cars[1].id);
            }
        }
        else if (_helmet2Hit)
        {
            playerStats.HelmetSmashed++;
            if (carusedp2 == 25)
            {
                playerStats.UnicornsKilled++;
                Debug.Log("stats added: unicorn killed");
            }
        }
        // Statistics are saved here, before the recording metadata is filled in.
        _gman.SaveGame();

        string gameId = _gman.matchSettings.p2AIOn ? "1p" : "2p";
        string scorerId = _helmet1Hit ? "p2" : "p1";
        // if both tied
        if (_helmet1Hit && _helmet2Hit)
        {
            scorerId = "tie";
            // The winner field is 0 for a tie, 2 when P1's helmet was hit and 1 when P2's was. The
            // star fields copy the current scores.
            _gman.EveryplayManager.metadata.winner = 0;
        }
        else if (_helmet1Hit)
        {
            _gman.EveryplayManager.metadata.winner = 2;
        }
        else if (_helmet2Hit)
        {
            _gman.EveryplayManager.metadata.winner = 1;
        }
        _gman.EveryplayManager.metadata.blueStars = p1Score;
        _gman.EveryplayManager.metadata.redStars = p2Score;

        // The round ends with the match-ended flag, and sudden death is then stopped on the map.
        EndRound(matchEnded);
        mapScript.StopSuddenDeath();
    }

    protected override void UpdatePlayerStatistics(){

        base.UpdatePlayerStatistics();

        // Only human P1 against AI P2 (1P) and human against human (2P) are counted. A win with P2
        // at zero points also counts as flawless. Any AI-controlled P1 adds nothing here.
        if( _gman.PlayerData.statistics != null ){
            Statistics playerStats = _gman.PlayerData.statistics;
            // stats for classic and 1P
            if( _gman.matchSettings.p1AIOn == false && _gman.matchSettings.p2AIOn == true ){
                playerStats.GamesPlayed1PScore += 1;
                if(  p1Score > p2Score ){
                    playerStats.GamesWon1PScore += 1;
                    if( p2Score == 0 ){ // they did not score a point against you
                        Debug.Log("flawless victory");
                        playerStats.FlawlessVictories += 1;
                    }
                }
            // stats for classic and 2P    
            } else if( _gman.matchSettings.p1AIOn == false && _gman.matchSettings.p2AIOn == false ){
                playerStats.GamesPlayed2PScore += 1;
            }

        }
        // This save runs even when statistics is null.
        _gman.SaveGame();
    }

    protected override void EndGame()
    {
        base.EndGame();
        // Saves after the base end-of-game handling has run.
        _gman.SaveGame();
    }
}
