/*
 * Holds a fixed default player name and returns it on request.
 */
using UnityEngine;

public class CPlayerID : MonoBehaviour 
{
    static string s_PlayerName = "DefaultPlayer";

    public static string GetPlayerName()
    {
        return s_PlayerName;
    }
}
