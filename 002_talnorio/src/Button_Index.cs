/*
 * Holds an index, a sub-index and a flag, set per object, with no behaviour.
 */
using UnityEngine;

public class Button_Index : MonoBehaviour
{
    public int buttonIndex;
    public int buttonSubIndex;
    public bool buttonBool;
}
