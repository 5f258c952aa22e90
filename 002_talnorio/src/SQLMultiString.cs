/*
 * Holds one public list of strings, created empty with each instance, so it starts non-null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SQLMultiString
{
    public List<string> listReturn = new List<string>();
}
