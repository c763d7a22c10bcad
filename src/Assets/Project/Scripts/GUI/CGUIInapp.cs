/*
 * Empty MonoBehaviour with only a default constructor and no behaviour.
 */
using UnityEngine;

public class CGUIInapp : MonoBehaviour
{
    public CGUIInapp()
    {

    }

}
