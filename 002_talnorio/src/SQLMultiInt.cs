/*
 * Holds one public list of ints, created empty with each instance, so it starts non-null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SQLMultiInt
{
    public List<int> listReturn = new List<int>();
}
