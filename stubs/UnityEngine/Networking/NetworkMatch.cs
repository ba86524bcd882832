// Stand-in of the engine's online matchmaker (UnityEngine.Networking.Match): not the engine. src/
// only imports the namespace; no matchmaking service is reached.
namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour { }
}
