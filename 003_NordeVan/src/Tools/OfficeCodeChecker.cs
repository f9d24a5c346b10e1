using System;
using System.Text;
using System.Text.RegularExpressions;

namespace NordeVan.Tools
{
    public static class OfficeCodeChecker
    {
        /// <summary>
        /// A character that cannot be used in a name is replaced by this marker around its decimal
        /// code; for example "-" becomes "_____45_____".
        /// </summary>
        private const string _escapeSequence = "_____";

        // Range name must not contain a "." followed by a number: "SALEORDER!.ZDCOUR.2"
        // Column name must not contain a "." followed by a number: "SORDERLIST!1.ZDCOUR.2"
        // - ReferenceStyle = xlA1 us the default style
        private static string encodeLastPart(string lastPart)
        {
            var result = new StringBuilder();
            for (int i = 0; i < lastPart.Length; i++)
            {
                char c = lastPart[i];
                // Letters, digits, underscore and dot are kept; everything else, including
                // non-ASCII letters, is escaped.
                var matches = Regex.Matches(c.ToString(), "[a-zA-Z0-9_.]");
                if (matches.Count == 0)
                {
                    result.Append(_escapeSequence);
                    result.Append((int)c);
                    result.Append(_escapeSequence);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        private static bool isValidLastPart(string rangeName)
        {
            // Valid when one match covers the whole string: any first character followed only by
            // allowed characters.
            var partMatches = Regex.Matches(rangeName, "(.)([a-zA-Z0-9_.]*)");
            if (partMatches.Count != 1 || partMatches[0].Groups.Count != 3 || !partMatches[0].Groups[0].ToString().Equals(rangeName))
                return false;
            return true;
        }

        /// <summary>
        /// Makes a spreadsheet-safe name: the first character must be a letter or underscore, and
        /// must not be a lone C, c, R or r, which the spreadsheet reads as cell references.
        /// </summary>
        public static string EncodeRangePrefix(string rangeName)
        {
            // An empty name throws here.
            string firstPart = rangeName.Substring(0, 1);

            var matches = Regex.Matches(rangeName, @"(^[_a-zA-Z])");
            if (matches.Count != 1 || matches[0].Groups.Count != 2 || 
                !matches[0].Groups[0].Value.Equals(rangeName.Substring(0,1)) || 
                (rangeName.Length == 1 && "CcRr".Contains(rangeName)))
            {
                // Escape if not a valid name first character or for "C", "c", "R", "r"
                var escapedMatch = new StringBuilder(_escapeSequence);
                escapedMatch.Append((int)firstPart[0]);
                escapedMatch.Append(_escapeSequence);
                firstPart = escapedMatch.ToString();
            }

            string lastPart = rangeName.Substring(1);

            // Escape following number characters as part of range code name (range code Range is invalid).
            if (rangeName.Length > 1 && !isValidLastPart(rangeName))
                lastPart = encodeLastPart(lastPart);
                        
            return firstPart + lastPart;
        }

        public static string GetCompatibleValue(string code)
        {
            if (isValidLastPart(code))
                return code;
            // The first character is kept as it is and the rest is escaped, so "A-B" and "X-B"
            // stay apart.
            string value = code.Substring(1);
            if (code.Length > 1)
                return code.Substring(0, 1) + encodeLastPart(value);
            return value;
        }


    }
}
