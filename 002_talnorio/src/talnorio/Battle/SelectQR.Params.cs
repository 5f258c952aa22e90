namespace talnorio.Battle
{
    static public partial class SelectQR
    {
        /// <summary>
        /// The where clause given in pieces, joined in order into one clause, e.g.
        /// new object[] { "idx=" + idx } reads as "idx=" + idx.
        /// </summary>
        public static int QRFirst_int(string coloumn, string tableName, params object[] whereState)
        {
            return QRFirst_int(coloumn, tableName, string.Concat(whereState));
        }

        public static string QRFirst_string(string coloumn, string tableName, params object[] whereState)
        {
            return QRFirst_string(coloumn, tableName, string.Concat(whereState));
        }
    }
}
