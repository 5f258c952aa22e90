/*
 * Holds an inspector-assigned list of GameObjects and has no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;


public class DrawEdge : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> edgeList;
}
