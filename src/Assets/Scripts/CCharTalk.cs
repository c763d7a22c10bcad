/*
 * Component with an empty constructor and no behavior.
 */
using UnityEngine;

public class CCharTalk : MonoBehaviour 
{
    public CCharTalk()
    {
    }
}
