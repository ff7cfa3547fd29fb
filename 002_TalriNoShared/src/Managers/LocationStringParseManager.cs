/*
 * Turns free text, either a map-site link or a typed coordinate pair, into a GPS value or a search
 * phrase. ParseString tries link patterns in a fixed order and returns on the first match: Google
 * '@lat,lon', Google 'q=lat,lon', Google 'q=' text, then mapy.cz 'x=&y='. Anything else goes to
 * ParseBaseString. That method normalizes marks and separators, splits the text into latitude and
 * longitude halves, and reads each as decimal degrees, degrees and minutes, or degrees, minutes
 * and seconds, with n/s/e/w letters setting the sign.
 */
using System.Globalization;
using System.Reflection.Metadata.Ecma335;
using System.Text.RegularExpressions;
using System.Web;
using TalriNo.Shared.Models;
using static System.Net.Mime.MediaTypeNames;

namespace TalriNo.Shared.Managers
{
    public static class LocationStringParseManager
    {

        /// <summary>
        /// Returns true once gps or search is set, and any exception from parsing is caught and
        /// returned as false. On the coordinate paths search keeps whatever value the caller passed
        /// in.
        /// </summary>
        public static bool ParseString(string value, ref GPS? gps, ref string? search)
        {
            try
            {
                // Example: for '.../maps/@50.08,14.42,15z' the greedy 'google\..*@' runs to the
                // last '@', group 3 is '50.08' and group 5 is '14.42', and ',15z' falls into the
                // final group. The pattern spans the whole line, so Replace with '$3' returns only
                // that group.
                Regex google = new Regex("google\\..*@-?\\d*.\\d*,-?\\d*.\\d*");
                if (google.Match(value).Success)
                {
                    Regex googleReplace = new Regex("(.*)(google\\..*@)(-?\\d*.\\d*)(,)(-?\\d*.\\d*)(.*)");
                    gps = new GPS()
                    {
                        Latitude = double.Parse(googleReplace.Replace(value, "$3"), CultureInfo.InvariantCulture),
                        Longitude = double.Parse(googleReplace.Replace(value, "$5"), CultureInfo.InvariantCulture)
                    };
                    return true;
                }

                // Same extraction for '...?q=50.08,14.42'. It runs after the '@' check, so a link
                // that has both uses the '@' coordinates.
                Regex googleQ = new Regex("google\\..*q=-?\\d*.\\d*,-?\\d*.\\d*");
                if (googleQ.Match(value).Success)
                {
                    Regex googleReplace = new Regex("(.*)(google\\..*q=)(-?\\d*.\\d*)(,)(-?\\d*.\\d*)(.*)");
                    gps = new()
                    {
                        Latitude = double.Parse(googleReplace.Replace(value, "$3"), CultureInfo.InvariantCulture),
                        Longitude = double.Parse(googleReplace.Replace(value, "$5"), CultureInfo.InvariantCulture)
                    };
                    return true;
                }
                // This must follow the numeric check, because this pattern also matches
                // 'q=50.08,14.42'. For example '?q=Prague+Castle&hl=en' yields 'Prague+Castle',
                // which UrlDecode turns into 'Prague Castle'. gps is reset to null, so the caller
                // gets a search and no point.
                Regex googleQSearch = new Regex("google\\..*[?&]q=[^&]*");
                if (googleQSearch.Match(value).Success)
                {
                    Regex googleReplace = new("(.*)(google\\..*[?&]q=)([^&]*)(.*)");
                    search = HttpUtility.UrlDecode(googleReplace.Replace(value, "$3"));
                    gps = default;
                    return true;
                }

                // mapy.cz keeps longitude in x and latitude in y, so group 5 fills Latitude and
                // group 3 fills Longitude: 'x=14.42&y=50.08' gives 50.08, 14.42.
                Regex mapy = new Regex("mapy\\.cz/.*x=\\d*.\\d*&y=\\d*.\\d*");
                if (mapy.Match(value).Success)
                {
                    Regex mapyReplace = new Regex("(.*)(mapy\\.cz/.*x=)(\\d*.\\d*)(&y=)(\\d*.\\d*)(.*)");
                    gps = new()
                    {
                        Latitude = double.Parse(mapyReplace.Replace(value, "$5"), CultureInfo.InvariantCulture),
                        Longitude = double.Parse(mapyReplace.Replace(value, "$3"), CultureInfo.InvariantCulture)
                    };
                    return true;
                }
                return ParseBaseString(value, ref gps);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false for a wrong number of halves. Number and Substring errors throw instead,
        /// and only ParseString turns them into false.
        /// </summary>
        public static bool ParseBaseString(string value, ref GPS? gps)
        {
            //vstupní úpravy
            value = value.ToLower();
            // Joins values to a preceding 'n;' or 's;' and to degree and minute marks, so '50° 5'
            // becomes '50°5'. Semicolons later become spaces.
            value = value.Replace("n; ", "n;")
                        .Replace("s; ", "s;")
                        .Replace("° ", "°")
                        .Replace("' ", "'");
            // Only for text that leads with a letter: 'n 50.08 e 14.42' becomes 'n50.08 e14.42',
            // leaving the single space between the halves.
            if (value.StartsWith("n") || value.StartsWith("s"))
                value = value.Replace("n ", "n")
                            .Replace("s ", "s")
                            .Replace("e ", "e")
                            .Replace("w ", "w");
            // Paired quote marks become a space, and the next step reads that space as the
            // minute/seconds boundary. After this, two or more commas are treated as decimal
            // commas and all become dots: '50,08 14,42' becomes '50.08 14.42'. A single comma
            // stays as the half separator.
            value = value.Replace("`", "'")
                        .Replace("’’", " ")
                        .Replace("‘‘", " ")
                        .Replace("‘", "'")
                        .Replace("''", " ")
                        .Replace(";", " ");

            // záměna tarku za tečku
            if (value.Contains(",") && value.IndexOf(",") != value.LastIndexOf(","))
                value = value.Replace(",", ".");

            // After the label is removed, double spaces are collapsed and the text is trimmed, so
            // the space count and split below see single separators.
            if (value.StartsWith("gps:"))
            {
                value = value.Replace("gps:", "");
            }
            while (value.Contains("  "))
            {
                value = value.Replace("  ", " ");
            }
            value = value.Trim();

            // rozdělení obou polovin na zvláštní sta
            string[] half;
            // A comma must split the text into exactly two parts. With no comma, exactly three
            // spaces mean four bare numbers: '50 5.1 14 25.4' is rebuilt as '50°5.1, 14°25.4'. Any
            // other space count must give exactly two parts.
            if (value.Contains(","))
            {
                half = value.Split(',');
                if (half.Length != 2)
                    return false; //chybný vstup
            }
            else if (value.Contains(" "))
            {
                if (CountOfChar(value, ' ') == 3)
                {
                    string[] spl = value.Split(' ');
                    value = $"{spl[0]}°{spl[1]}, {spl[2]}°{spl[3]}";
                    half = value.Split(',');
                }
                else
                {
                    half = value.Split(' ');
                    if (half.Length != 2)
                        return false; //chybný vstup
                }
            }
            else
            {
                return false; //chybný vstup
            }
            string first = half[0].Trim();
            string second = half[1].Trim();

            // pritip N (sever) nebo S (Jih)
            if (first.Contains("n") || first.Contains("s"))
            {
                // The latitude letter is 'n' if present, otherwise 's'. The longitude counts as
                // west only when it contains 'w', so a longitude without a letter is positive.
                string first_NS = first.Contains("n") ? "n" : "s";
                string second_EW = second.Contains("w") ? "w" : "e";

                if (first.StartsWith(first_NS)) // N
                {
                    first = first.Substring(1).Trim();
                    // The longitude letter, where it has one, leads as well.
                    if (second.StartsWith(second_EW))
                        second = second.Substring(1).Trim();
                }
                else if (first.EndsWith(first_NS)) // 50 5' N
                {
                    // Trailing letters: '50.08n, 14.42e' becomes '50.08' and '14.42'.
                    first = first.Substring(0, first.Length - 1).Trim();
                    if (second.EndsWith(second_EW))
                        second = second.Substring(0, second.Length - 1).Trim();
                    // The longitude is assumed to share the latitude's layout, so its last
                    // character is dropped as well.
                    if (first.EndsWith("°"))
                    {
                        first = first.Substring(0, first.Length - 1).Trim();
                        second = second.Substring(0, second.Length - 1).Trim();
                    }
                }
                else //n0°5'39.4086"  
                {
                    // Here the letter sits inside the value and acts as the degree mark: '50n5.1'
                    // becomes '50°5.1'.
                    first = first.Replace(first_NS, "°");
                    second = second.Replace(second_EW, "°");
                }

                // rozdělit na stupně, minuty a sekundy
                if (first.Contains("°") || first.Contains(":"))
                {
                    // The separator is chosen from the latitude and also looked up in the
                    // longitude. If the longitude lacks it, IndexOf gives -1 and Substring throws.
                    string firstSplit = first.Contains("°") ? "°" : ":";
                    string firstBefore = first.Substring(0, first.IndexOf(firstSplit));
                    first = first.Substring(first.IndexOf(firstSplit) + 1).Trim();
                    string secondBefore = second.Substring(0, second.IndexOf(firstSplit));
                    second = second.Substring(second.IndexOf(firstSplit) + 1).Trim();
                    // A remaining space separates minutes from seconds, so '5 39.4' is read like
                    // '5’39.4'. Trailing marks are then trimmed, so "5.123'" is left as bare
                    // minutes.
                    first = first.Replace(" ", "’"); // prevod uvozovek na stejny typ (jejich klikaly oparace vyse)
                    second = second.Replace(" ", "’");
                    first = first.TrimEnd('’', '\'', '"');
                    second = second.TrimEnd('’', '\'', '"');
                    string firstMinute;
                    string secondMinute;
                    string firstFrac = "";
                    string secondFrac = "";
                    if (first.Contains("’") || first.Contains("'") || first.Contains(":"))
                    {
                        // The minute mark is chosen in the order ’, ', : from the latitude and
                        // applied to both halves. Whatever follows the mark, without '"', is the
                        // seconds.
                        string minuteSplit = first.Contains("’") ? "’" : (first.Contains("'") ? "'" : ":");
                        firstMinute = first.Substring(0, first.IndexOf(minuteSplit));
                        first = first.Substring(first.IndexOf(minuteSplit) + 1).Trim();
                        secondMinute = second.Substring(0, second.IndexOf(minuteSplit));
                        second = second.Substring(second.IndexOf(minuteSplit) + 1).Trim();
                        first = first.TrimEnd('"');
                        second = second.TrimEnd('"');
                        firstFrac = first; //sekundy
                        secondFrac = second;
                    }
                    else
                    {
                        firstMinute = first; //minuty
                        secondMinute = second;
                    }

                    // Degrees must be whole numbers, so '50.5°' throws. Minutes and seconds may
                    // use a decimal dot, and empty seconds count as 0.
                    int firstBeforeInt = int.Parse(firstBefore);
                    int secondBeforeInt = int.Parse(secondBefore);
                    double firstMinuteDouble = double.Parse(firstMinute, CultureInfo.InvariantCulture);
                    double secondMinuteDouble = double.Parse(secondMinute, CultureInfo.InvariantCulture);
                    double firstDecimalSeconds = string.IsNullOrWhiteSpace(firstFrac) ? 0 : double.Parse(firstFrac, CultureInfo.InvariantCulture);
                    double secondDecimalSeconds = string.IsNullOrWhiteSpace(secondFrac) ? 0 : double.Parse(secondFrac, CultureInfo.InvariantCulture);

                    // Example: 's33°52'12"' gives 33 + 52.2/60 = 33.87, and 's' multiplies it by
                    // -1, giving -33.87.
                    double firstValue = ConvertDegreeToDecimal(firstBeforeInt, firstMinuteDouble, firstDecimalSeconds) * HemisphereNumber(first_NS);
                    double secondValue = ConvertDegreeToDecimal(secondBeforeInt, secondMinuteDouble, secondDecimalSeconds) * HemisphereNumber(second_EW);
                    gps = new GPS(firstValue, secondValue);
                    return true;
                }
                else
                {
                    // '50.08s, 14.42w' gives -50.08 and -14.42.
                    double firstValue = double.Parse(first, CultureInfo.InvariantCulture) * HemisphereNumber(first_NS);
                    double secondValue = double.Parse(second, CultureInfo.InvariantCulture) * HemisphereNumber(second_EW);
                    gps = new GPS(firstValue, secondValue);
                    return true;
                }
            }
            else
            {
                // rozdělit na stupně, minuty a sekundy
                if (first.Contains("°") || first.Contains(":"))
                {
                    // Without letters the sign comes only from the degree number: '-33°52'12",
                    // 151°12'' gives -33.87 and 151.2.
                    string firstSplit = first.Contains("°") ? "°" : ":";
                    string firstBefore = first.Substring(0, first.IndexOf(firstSplit));
                    first = first.Substring(first.IndexOf(firstSplit) + 1).Trim();
                    string secondBefore = second.Substring(0, second.IndexOf(firstSplit));
                    second = second.Substring(second.IndexOf(firstSplit) + 1).Trim();
                    first = first.Replace(" ", "’"); //převod uvozovek na stejný
                    second = second.Replace(" ", "’");
                    first = first.TrimEnd('’', '\'');
                    second = second.TrimEnd('’', '\'');

                    string firstMinuteStr;
                    string secondMinuteStr;
                    string firstSecondStr = "";
                    string secondSecondStr = "";

                    if (first.Contains("’") || first.Contains("'") || first.Contains(":"))
                    {
                        string minuteSplit = first.Contains("’") ? "’" : (first.Contains("'") ? "'" : ":");
                        firstMinuteStr = first.Substring(0, first.IndexOf(minuteSplit));
                        first = first.Substring(first.IndexOf(minuteSplit) + 1).Trim();
                        secondMinuteStr = second.Substring(0, second.IndexOf(minuteSplit));
                        second = second.Substring(second.IndexOf(minuteSplit) + 1).Trim();
                        first = first.TrimEnd('"');
                        second = second.TrimEnd('"');
                        firstSecondStr = first;
                        secondSecondStr = second;
                    }
                    else
                    {
                        firstMinuteStr = first;
                        secondMinuteStr = second;
                    }

                    int firstDegree = int.Parse(firstBefore);
                    int secondDegree = int.Parse(secondBefore);
                    double firstMinute = double.Parse(firstMinuteStr, CultureInfo.InvariantCulture);
                    double secondMinute = double.Parse(secondMinuteStr, CultureInfo.InvariantCulture);
                    double firstSeconds = string.IsNullOrWhiteSpace(firstSecondStr) ? 0 : double.Parse(firstSecondStr, CultureInfo.InvariantCulture);
                    double secondSeconds = string.IsNullOrWhiteSpace(secondSecondStr) ? 0 : double.Parse(secondSecondStr, CultureInfo.InvariantCulture);
                    double firstValue = ConvertDegreeToDecimal(firstDegree, firstMinute, firstSeconds);
                    double secondValue = ConvertDegreeToDecimal(secondDegree, secondMinute, secondSeconds);
                    gps = new GPS(firstValue, secondValue);
                    return true;
                }
                else
                {
                    // Plain decimals keep their own signs, as in '-33.87, 151.2'.
                    gps = new GPS(double.Parse(first, CultureInfo.InvariantCulture), double.Parse(second, CultureInfo.InvariantCulture));
                    return true;
                }
            }
        }

        #region Helper

        private static int CountOfChar(string value, char ch)
        {
            int result = 0;
            foreach (char c in value)
            {
                if (c == ch)
                    result++;
            }
            return result;
        }


        /// <summary>
        /// Seconds are folded into minutes first; minutes take the sign of negative degrees.
        /// </summary>
        private static double ConvertDegreeToDecimal(int degree, double minute, double second)
        {
            // Example: degree -33, minute 52, second 12 gives minute 52.2, then -33 - 0.87 =
            // -33.87.
            minute += second / 60.0;
            return degree < 0 ? degree - (minute / 60.0) : degree + (minute / 60.0);
        }

        private static int HemisphereNumber(string hemisphereChar)
        {
            // Callers here pass only 'n' or 's' for latitude and 'e' or 'w' for longitude, so the
            // 0 default is never reached from this class.
            switch (hemisphereChar)
            {
                case "n":
                    return 1;
                case "s":
                    return -1;
                case "e":
                    return 1;
                case "w":
                    return -1;
                default:
                    return 0;
            }
        }
        #endregion
    }
}
