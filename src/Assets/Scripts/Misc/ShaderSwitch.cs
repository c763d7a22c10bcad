/*
 * SwitchShaders takes a flag, but its body is empty, so a call changes nothing.
 */
using UnityEngine;


public class CShaderSwitch : MonoBehaviour
{
    public static void SwitchShaders(bool useEnhanced)
    {
    }
}
