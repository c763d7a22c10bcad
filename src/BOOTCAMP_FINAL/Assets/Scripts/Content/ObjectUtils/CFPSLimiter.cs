/*
 * Three seconds after start, sets the target frame rate to 120 when CTools reports a computer.
 */
using UnityEngine;
using System.Collections;

public class CFPSLimiter : MonoBehaviour
{
    // Use this for initialization

    IEnumerator Start()
    {
        yield return new WaitForSeconds(3.0f);
        if (CTools.PlayedOnComputer())
            Application.targetFrameRate = 120;
    }
}
