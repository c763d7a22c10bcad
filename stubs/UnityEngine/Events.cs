// Stand-in for part of Unity: UnityEngine.Events (the game only names the namespace).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
