namespace talnorio.Battle
{
    using System;
    using UnityEngine;

    public partial class ControllerShip
    {
        /// <summary>
        /// Reads the ship's glow and decal colours from ship_info (glow_rgb and decal_rgb, text in
        /// the form "r;g;b" with 0–255 parts, e.g. "255;128;0" becomes (1, 0.5, 0)). A colour whose
        /// row or text is missing keeps the value passed in.
        /// </summary>
        private static void GetColorFromDB(string shipIdx, ref Color glow, ref Color decal)
        {
            long idxValue;
            if (!long.TryParse(shipIdx, out idxValue))
                return;

            Singleton<SqliteDBMgr>.Instance.Init();
            // The index goes in as a parsed number, so no text of the caller reaches the SQL.
            DataTable dbTable = Singleton<SqliteDBMgr>.Instance.Execute("select glow_rgb, decal_rgb from ship_info where idx=" + idxValue);
            if (dbTable.Rows.Count == 0)
                return;

            DataRow row = dbTable.Rows[0];
            ParseRGB(row["glow_rgb"], ref glow);
            ParseRGB(row["decal_rgb"], ref decal);
        }

        private static void ParseRGB(object value, ref Color color)
        {
            if (value == null)
                return;
            string[] vals = value.ToString().Split(';');
            if (vals.Length < 3)
                return;
            color = new Color(Convert.ToInt32(vals[0]) / 255.0f, Convert.ToInt32(vals[1]) / 255.0f, Convert.ToInt32(vals[2]) / 255.0f);
        }
    }
}
