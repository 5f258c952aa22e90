/*
 * Orders strings naturally by splitting them into text and digit runs and comparing numeric runs
 * by value. The split results are cached per string across comparisons.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class NaturalSortComparer<T> : IComparer<string>, IDisposable
{
    private readonly bool isAscending;
    /// <summary>
    /// Holds the split pieces per input string, so repeated comparisons don't split again. It grows
    /// until Dispose.
    /// </summary>
    private Dictionary<string, string[]> table = new Dictionary<string, string[]>();

    public NaturalSortComparer(bool inAscendingOrder = true)
    {
        this.isAscending = inAscendingOrder;
    }

    #region IComparer<string> Members

    int IComparer<string>.Compare(string x, string y)
    {
        // Equal strings return 0 at once and are never split or cached.
        if (x == y) {
            return 0;
        }

        string[] x1, y1;
        if (!table.TryGetValue(x, out x1)) {
            // Spaces are removed first, and the capture group keeps the digit runs: "file 10b"
            // becomes ["file", "10", "b"].
            x1 = Regex.Split(x.Replace(" ", ""), "([0-9]+)");
            table.Add(x, x1);
        }

        if (!table.TryGetValue(y, out y1)) {
            y1 = Regex.Split(y.Replace(" ", ""), "([0-9]+)");
            table.Add(y, y1);
        }

        int returnVal;

        // The first differing piece decides the order.
        for (int i = 0; i < x1.Length && i < y1.Length; i++) {
            if (x1[i] != y1[i]) {
                returnVal = PartCompare(x1[i], y1[i]);
                return isAscending ? returnVal : -returnVal;
            }
        }

        // When all shared pieces match, the string with more pieces sorts after the shorter one.
        if (y1.Length > x1.Length) {
            returnVal = 1;
        } else if (x1.Length > y1.Length) {
            returnVal = -1;
        } else {
            returnVal = 0;
        }

        return isAscending ? returnVal : -returnVal;
    }

    private static int PartCompare(string left, string right)
    {
        int x, y;
        // Both pieces must parse as int, so "9" comes before "10". Text pieces, or digit runs too
        // long for int, fall back to culture-sensitive string comparison.
        if (!int.TryParse(left, out x)) {
            return left.CompareTo(right);
        }

        if (!int.TryParse(right, out y)) {
            return left.CompareTo(right);
        }

        return x.CompareTo(y);
    }
    #endregion

    /// <summary>
    /// Compare must not be called after this, because the cache becomes null.
    /// </summary>
    public void Dispose()
    {
        this.table.Clear();
        this.table = null;
    }
} // end of class
