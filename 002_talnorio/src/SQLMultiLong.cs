/*
 * Holds one public list of longs, created empty with each instance, so it starts non-null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SQLMultiLong
{
    public List<long> listReturn = new List<long>();
}
