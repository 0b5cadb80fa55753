// Stand-in for Crosstales BadWord (BadWordManager): written from the call in src/SWNetworkManager.cs.
// A small real filter: words from a short built-in list (whole words, any case, common endings) are
// replaced by asterisks of the same length.
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class BadWordManager
    {
        static readonly Regex badWords = new Regex(
            @"\b(?:fuck\w*|shit\w*|bitch\w*|cunts?|dicks?|cocks?|ass(?:hole)?s?|bastards?|whores?|sluts?|nazis?|"
            + @"arsch\w*|schei(?:ss|ß)e?\w*|fotzen?|wichser|huren?\w*|schlampen?|fick\w*)\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static string ReplaceAll(string text)
        {
            return string.IsNullOrEmpty(text) ? text : badWords.Replace(text, m => new string('*', m.Length));
        }
    }
}
