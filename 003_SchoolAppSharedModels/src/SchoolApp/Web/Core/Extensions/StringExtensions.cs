/*
 * String helpers for display and input parsing, with no shared state. WordWrapLine takes the first
 * line of WordWrap's output, and SplitLongWords calls the private SplitWord to break words that
 * exceed a length limit. The remaining methods stand alone: tolerant number and boolean parsing,
 * zero-padding of digit runs, truncation, character filtering, file-name cleanup, anonymizing to
 * initials and line counting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SchoolApp.Web.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns WordWrap's first line. With dots on, it wraps two characters short to leave room
        /// for "..", which is added only if more lines followed: "Hello world again" at limit 10
        /// wraps at 8 into Hello, world, again and returns "Hello..".
        /// </summary>
        public static string WordWrapLine(this string text, int maxLineLength, bool addDotsInTheEnd)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            if (addDotsInTheEnd)
            {
                var res = WordWrap(text, maxLineLength - 2);
                return res.Any() ? res[0] + (res.Count > 1 ? ".." : "") : "";
            }

            {
                var res = WordWrap(text, maxLineLength);
                return res.Any() ? res[0] : "";
            }
        }

        /// <summary>
        /// Each line ends after the last whitespace or punctuation found near the limit and is then
        /// trimmed, so for a positive limit it holds at most maxLineLength characters.
        /// </summary>
        public static List<string> WordWrap(this string text, int maxLineLength)
        {
            var list = new List<string>();
            int next;
            int i = 0;
            do
            {
                // The +1 keeps the break character on the current line. When the rest of the text
                // fits, it is taken whole. A space right after the limit may be the break, since the
                // trim drops it; a punctuation mark must fall within the limit.
                next = i + maxLineLength > text.Length
                    ? text.Length
                    : Math.Max(text.LastIndexOfAny(new[] { ' ', '\n', '\r', '\t' }, Math.Min(text.Length - 1, i + maxLineLength)),
                        text.LastIndexOfAny(new[] { ',', '.', '?', '!', ':', ';', '-' }, Math.Min(text.Length - 1, i + maxLineLength - 1))) + 1;
                // When no break character lies at or after i, the line is cut hard at the limit so
                // the loop still advances; for example, "abcdefghij" at limit 4 gives abcd, efgh,
                // ij.
                if (next <= i)
                    next = Math.Min(i + maxLineLength, text.Length);

                // Trimming can leave a line shorter than its slice, or empty; empty text yields
                // one empty line.
                list.Add(text.Substring(i, next - i).Trim(new[] { ' ', '\r', '\n', '\t' }));
                i = next;
            } while (next < text.Length);
            return list;
        }

        /// <summary>
        /// Lazy: parsing happens on enumeration. Null or empty input yields nothing, unparsable
        /// parts are skipped, and int.TryParse allows surrounding spaces, so "1, 2,x" yields 1 and
        /// 2.
        /// </summary>
        public static IEnumerable<int> ToIntList(this string str)
        {
            if (string.IsNullOrEmpty(str)) yield break;
            foreach (var s in str.Split(','))
                if (int.TryParse(s, out var value))
                    yield return value;
        }

        /// <summary>
        /// Strips the prefix once, drops commas as thousands separators and maps dots to the
        /// current culture's decimal separator: "$1,234.50" with prefix "$" gives 1234.50.
        /// Unparsable input gives null.
        /// </summary>
        public static decimal? ToDecimal(this string value, string prefix)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (prefix != null && value.StartsWith(prefix)) value = value.Remove(0, prefix.Length);
            value = value.Replace(",", "");
            value = value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            decimal result = 0;
            if (!decimal.TryParse(value, out result)) return null;
            return result;
        }

        /// <summary>
        /// Comma and dot both become the decimal separator, so "1,5" and "1.5" both give 1.5, while
        /// "1,234.5" ends up with two separators and returns null.
        /// </summary>
        public static decimal? ToDecimal(this string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            value = value.Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            value = value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (!decimal.TryParse(value, out decimal result)) return null;
            return result;
        }


        /// <summary>
        /// Does not throw: lowercased text is matched against the fixed false and true words,
        /// Cyrillic ones included, then tried with bool.TryParse; anything else, including null or
        /// empty input, gives false.
        /// </summary>
        public static bool ToBool(this string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            var val = value.ToLower();
            var falseValues = new List<string>();
            falseValues.Add("false");
            falseValues.Add("no");
            falseValues.Add("ні");
            falseValues.Add("0");
            var trueValues = new List<string>
            {
                "true",
                "yes",
                "так",
                "1"
            };

            if (falseValues.Contains(val))
            {
                return false;
            }

            if (trueValues.Contains(val))
            {
                return true;
            }

            // The plain forms are already listed, so this only adds padded ones like " true ",
            // which bool.TryParse trims.
            if (bool.TryParse(val, out var result))
            {
                return result;
            }

            return false;
        }

        /// <summary>
        /// add pad for 0
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string PadNumbers(this string input)
        {
            // Each digit run is left-padded to ten characters: item2 becomes item0000000002 and
            // item10 becomes item0000000010, so ordinal comparison orders them by value as long as
            // no run exceeds ten digits.
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }

        /// <summary>
        /// add dots
        /// </summary>
        /// <param name="input"></param>
        /// <param name="length"></param>
        /// <param name="addDots"></param>
        /// <returns></returns>
        public static string Short(this string input, int length, bool addDots = false)
        {
            // The dots come on top of the cut: "abcdef" with length 3 and dots on gives "abc..",
            // which is five characters.
            if (input == null || (input.Length <= length))
            {
                return input;
            }

            return input.Substring(0, length) + (addDots ? ".." : "");
        }

        /// <summary>
        /// add Only numbers
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string OnlyNunbers(this string input)
        {
            // Char.IsDigit keeps decimal digits of any script, not only 0-9.
            return new string(input.Where(c => Char.IsDigit(c)).ToArray());
        }

        /// <summary>
        ///  add Only numbers and letters
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string OnlyNumbersAndLetters(this string input)
        {
            // The class strips the listed punctuation and, between the braces, a space;
            // underscores and hyphens are removed next. Unlisted characters such as + or / remain.
            var rgx = new Regex("[!@#$%^&*(),.?\":{ }|<>]");
            input = rgx.Replace(input, "");
            input = input.Replace(" ", "").Replace("_", "").Replace("-", "");
            return input;
        }

        /// <summary>
        /// add HasOnlyUnicodeCharacters
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool HasOnlyNotUnicodeCharacters(this string input)
        {
            var arrayInput = input.ToArray();

            for (int i = 0; i < arrayInput.Length; i++)
            {
                char l = arrayInput[i];
                // Fails on the first character that is none of these kinds, such as a tab, a
                // newline or the surrogate halves of an emoji; empty input returns true.
                if (!Char.IsSymbol(l) && !Char.IsLetterOrDigit(l) && !char.IsNumber(l) && !char.IsSeparator(l) && !char.IsPunctuation(l))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// remove InvalidFileNameChars
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string VerifyFileName(this string name)
        {
            // The invalid sets depend on the running platform; on Windows "report:v1?.pdf" becomes
            // "reportv1.pdf".
            string invalidFileNameChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            var r = new Regex(String.Format("[{0}]", Regex.Escape(invalidFileNameChars)));
            return r.Replace(name, "");
        }

        /// <summary>
        /// anonymize
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Anonymize(this string value)
        {
            // Only spaces split words, and empty pieces are dropped: "alpha  beta" gives "a...
            // b...".
            var strs = value.Split(' ');
            var newStrs = new List<string>();
            foreach (var str in strs)
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    newStrs.Add($"{str[0].ToString()}...");
                }
            }

            return string.Join(" ", newStrs);
        }

        /// <summary>
        /// numer of lines
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int NumerOfLines(this string value)
        {
            // Counts '\n' characters plus one: empty text gives 1, a trailing newline adds an
            // empty last line, and a CRLF ending counts once.
            return value.Split('\n').Length;
        }

        /// <summary>
        /// split long words in the value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static string SplitLongWords(this string value, int maxLength = 18)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            var continueSearch = true;
            // Each pass rewrites every occurrence of the first over-long word and repeats until
            // none remains.
            while (continueSearch)
            {
                var longWord = value.Split(new char[] { ' ', '\n', '\r', '-' }).FirstOrDefault(word => word.Length > maxLength);
                if (longWord != null)
                {
                    //e-mail case
                    if (longWord.IndexOf(".") > -1 && longWord.IndexOf(".") != longWord.Length - 1)
                    {
                        var newString = longWord;
                        // A space goes after each dot except a final one: at limit 10,
                        // "first.second.third" becomes "first. second. third".
                        for (var index = newString.IndexOf(".", 0); index != -1 && index != newString.Length - 1; newString = newString.Insert(index + 1, " "), index = newString.IndexOf(".", index + 1)) ;
                        value = value.Replace(longWord, newString);
                    }
                    else
                    {
                        // Parts that are still too long after the dot case hold no dot or only a
                        // final one, so a later pass sends them here.
                        value = SplitWord(value, longWord, maxLength);
                    }
                }
                else
                {
                    continueSearch = false;
                }
            }

            return value;
        }

        /// <summary>
        /// Uppercase the first character of the value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string UppercaseFirst(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            // The rest is lowercased: "hELLO wORLD" becomes "Hello world".
            return char.ToUpper(value[0]) + value.Substring(1).ToLower();
        }

        /// <summary>
        /// Cuts the word into maxLength slices and appends a space to each slice except the last:
        /// at 5, "see abcdefghijkl" becomes "see abcde fghij kl".
        /// </summary>
        private static string SplitWord(string value, string word, int maxLength)
        {
            var wordString = new List<string>();
            for (var index = 0; index < word.Length; index = index + maxLength)
            {
                wordString.Add(word.Substring(index, ((index + maxLength) > word.Length) ? (word.Length - index) : maxLength));
            }

            for (var index = 0; index < wordString.Count - 1; index++)
            {
                var original = wordString[index];
                var changed = wordString[index] + " ";
                // Replace covers the whole value, so the same slice text anywhere else in it also
                // gains a space.
                value = value.Replace(original, changed);
            }

            return value;
        }
    }
}
