// Stand-in for part of Unity: SystemLanguage (the languages the game names, with Unity's values).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        Czech = 7,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Russian = 30,
        Spanish = 34
    }
}
