/*
 * Holds one game's name, numeric ID, game key and secret key, set once by the constructor and only
 * readable from outside.
 */
namespace GameAnalyticsSDK.Setup
{
    public class Game
    {
        public Game(string name, int id, string gameKey, string secretKey)
        {
            Name = name;
            ID = id;
            GameKey = gameKey;
            SecretKey = secretKey;
        }

        //c# 3.5 auto properties
        public string Name { get; private set; }

        public int ID { get; private set; }

        public string GameKey { get; private set; }

        public string SecretKey { get; private set; }
    }
}
