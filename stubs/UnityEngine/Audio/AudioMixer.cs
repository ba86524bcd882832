// Stand-in of the engine's AudioMixer (UnityEngine.Audio): not the engine. Its groups and exposed
// parameters come from the mixer asset, a plain text file (a "groups:" line, then a "name: dB"
// line a parameter); it keeps the float parameters the game sets and answers them back; nothing
// is heard.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        internal AudioMixer() { }

        internal static AudioMixer FromFile(string file)
        {
            var mixer = new AudioMixer { name = Path.GetFileNameWithoutExtension(file) };
            foreach (string line in File.ReadAllLines(file))
            {
                string[] pair = line.Split(new[] { ':' }, 2);
                if (line.StartsWith("#") || pair.Length < 2) continue;
                string key = pair[0].Trim(), value = pair[1].Trim();
                if (key == "groups")
                    foreach (string group in value.Split(',')) mixer.groups.Add(new AudioMixerGroup { name = group.Trim() });
                else mixer.parameters[key] = float.Parse(value, CultureInfo.InvariantCulture);
            }
            return mixer;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.FindAll(g => g.name.Contains(subPath)).ToArray(); }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
