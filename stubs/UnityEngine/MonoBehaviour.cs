// Plain stand-in of UnityEngine.MonoBehaviour (not Unity's code): a scene object whose Awake the player stand-in calls.
namespace UnityEngine
{
    public class MonoBehaviour : Object
    {
    }
}
