// Stand-in of the engine's AudioMixer (UnityEngine.Audio): not the engine. Keeps the float
// parameters the game sets and answers them back. Its groups come from the mixer asset, which is
// not loaded here, so it has none unless a test builds one with its groups; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        internal AudioMixer() { }

        public static AudioMixer CreateForTest(params string[] groupNames)
        {
            var mixer = new AudioMixer();
            foreach (string name in groupNames) mixer.groups.Add(new AudioMixerGroup { name = name });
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
