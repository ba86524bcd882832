/*
 * Describes a studio with its name, string ID and games, and builds label arrays for studios and
 * their games. When data is null, both builders return a lone "-". Otherwise they put "-" first as
 * an empty choice and give each name one more trailing space than the name before it, so repeated
 * names still come out as distinct strings.
 */
using System.Collections.Generic;

namespace GameAnalyticsSDK.Setup
{
    public class Studio
    {
        public Studio(string name, string id, List<Game> games)
        {
            Name = name;
            ID = id;
            Games = games;
        }

        //c# 3.5 auto properties
        public string Name { get; private set; }

        public string ID { get; private set; }

        public List<Game> Games { get; private set; }

        /// <summary>
        /// With addFirstEmpty true, studios named A and A give "-", "A", "A "; with false, they
        /// give "A", "A ".
        /// </summary>
        public static string[] GetStudioNames(List<Studio> studios, bool addFirstEmpty = true)
        {
            if (studios == null)
                return new string[] { "-" };

            if (addFirstEmpty)
            {
                var arr = new string[studios.Count + 1];
                arr[0] = "-";
                var space = string.Empty;
                for (var i = 0; i < studios.Count; i++)
                {
                    arr[i + 1] = studios[i].Name + space;
                    space += " ";
                }
                return arr;
            }
            else
            {
                var arr = new string[studios.Count];
                var space = string.Empty;
                for (var i = 0; i < studios.Count; i++)
                {
                    arr[i] = studios[i].Name + space;
                    space += " ";
                }
                return arr;
            }
        }

        /// <summary>
        /// index must be a valid position in studios; a lone "-" is returned when the list or that
        /// studio's game list is null.
        /// </summary>
        public static string[] GetGameNames(int index, List<Studio> studios)
        {
            if (studios == null || studios[index].Games == null)
                return new string[] { "-" };

            var arr = new string[studios[index].Games.Count + 1];
            arr[0] = "-";
            var space = string.Empty;
            for (var i = 0; i < studios[index].Games.Count; i++)
            {
                arr[i + 1] = studios[index].Games[i].Name + space;
                space += " ";
            }
            return arr;
        }
    }
}
