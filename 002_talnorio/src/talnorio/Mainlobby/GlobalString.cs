/*
 * Supplies the display names of two currencies, read lazily from the currency_text table in the
 * column named by the current localization language and cached per instance; an empty result is
 * not cached, so the next read queries again.
 */
using System.Text;

namespace talnorio.Mainlobby
{
    public class GlobalString
    {
        string gold = string.Empty;
        string nano = string.Empty;

        public string GOLD
        {
            get
            {
                if (gold == string.Empty)
                {
                    gold = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + LanguageColumn() + " from currency_text where code = 'currency_101'");
                }
                return gold;
            }
        }

        public string NANO
        {
            get
            {
                if (nano == string.Empty)
                {
                    nano = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + LanguageColumn() + " from currency_text where code = 'currency_102'");
                }
                return nano;
            }
        }

        /// <summary>
        /// Turns the language into a column name by keeping only letters, digits and underscores,
        /// so "en-US" becomes "enUS"; a null or empty language yields an empty string.
        /// </summary>
        static string LanguageColumn()
        {
            string language = Localization.language;
            if (string.IsNullOrEmpty(language))
            {
                return string.Empty;
            }
            StringBuilder column = new StringBuilder(language.Length);
            foreach (char c in language)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    column.Append(c);
                }
            }
            return column.ToString();
        }

    }//class
}
