/*
 * Culture-aware display text for dates, date ranges, distances, durations and weights, plus HTML
 * from plain text and a string hash that stays stable across runs. The date helpers start from the
 * current culture's short date pattern and cut it down to two-digit years and unpadded day and
 * month. Czech culture gets its own range layout. Each Format method returns an empty string for
 * null input.
 */
using System.Globalization;

namespace TalriNo.Shared;

public static class TextHelper
{
	public static string FormatDateShort(DateOnly? value) {
		if (value == null) {
			return "";
		}
		else {
			// For example, dd.MM.yyyy becomes d.M.yy, which then follows the abbreviated day name.
			string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy");
			pattern = pattern.Replace("dd", "d").Replace("MM", "M"); 
			string customPattern = "ddd " + pattern;
			return value.Value.ToDateTime(TimeOnly.MinValue).ToString(customPattern, CultureInfo.CurrentCulture);
		}
	}

	public static string CreateCustomPattern(string shortDatePattern) {
		// yyyy is replaced before anything else, so dd.MM.yyyy becomes d.M.yy.
		return shortDatePattern.Replace("yyyy", "yy").Replace("dd", "d").Replace("MM", "M");
	}

	public static string CreateDayMonthPattern(string shortDatePattern) {
		string result = shortDatePattern;
		// The four-digit year goes first so no stray "yy" remains. Then the edges are trimmed:
		// dd.MM.yyyy gives d.M, and yyyy-MM-dd gives M-d.
		result = result.Replace("yyyy", "");
		result = result.Replace("yy", "");
		result = result.Trim();
		result = result.Replace("dd", "d").Replace("MM", "M");
		result = result.Trim(new char[] { '.', '/', '-', ',' });
		return result;
	}

	public static string FormatDateFromTo(DateOnly? dateStart, DateOnly? dateEnd) {
		if (dateStart==null || dateEnd == null) {
			return "";
		}

		DateOnly start = dateStart.Value;
		DateOnly end = dateEnd.Value;

		string result;
		string startPart;
		// For Czech, the start shows only the parts that differ from the end. Days 3 and 5 of one
		// month give "3. - " followed by the full end date. A single-day range prints one date.
		if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower()=="cs") {
			result = "";
			startPart = "";
			if (start.Year != end.Year) {
				startPart = start.ToString("d. M. yy");
			}
			else if (start.Month != end.Month) {
				startPart = start.ToString("d. M.");			
			}
			else if (start.Day != end.Day) {
				startPart = start.ToString("d.");
			}
			else {
				result = start.ToString("d. M. yy");
			}

			// result is set only in the same-day branch. Otherwise the start part is joined to the
			// end date.
			if (string.IsNullOrEmpty(result)) {
				result = startPart + " - " + end.ToString("d. M. yy");	
			}

			return result;
		}
		else {
			string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			string customPattern = CreateCustomPattern(pattern);
			string customDayMonthPattern = CreateDayMonthPattern(pattern);

			if (start.Month == end.Month && start.Year == end.Year) {
				// In the same month, only the start day number precedes the full end date. In the
				// same year, the start drops its year.
				return start.Day.ToString() + "-" + end.ToString(customPattern);
			}
			else if (start.Year == end.Year) {
				return start.ToString(customDayMonthPattern) + " - " + end.ToString(customPattern);
			}
			else {
				return start.ToString(customPattern) + " - " + end.ToString(customPattern);
			}
		}
	}

	public static string FormatDateWithTime(DateTime? date)
	{
		if (date==null) {
			return "";
		}
		// Only the year is shortened here, so the day and month keep their padding, and the time
		// uses the 24-hour clock.
		string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy");
		string hours = "HH:mm";
		string customPattern = pattern + " " + hours;
		return date.Value.ToString(customPattern, CultureInfo.CurrentCulture);
	}

	public static string FormatKmFromMeter(int? meters){
		if (meters==null) {
			return ""; 
		}
		else {
			int iMeters = meters.Value;
			// For example, 1234 gives "1.2 km" with one decimal in the culture's separator, and
			// 1500000 gives "1500 km".
			if (iMeters < 1000) {
				return iMeters.ToString() + " m";
			}
			else if (iMeters < 1000000) {
				return (Math.Round(iMeters / 1000f, 1)).ToString() + " km";
			}
			else {
				return (Math.Round(iMeters / 1000f,0)).ToString() + " km";
			}
		}
	}

	public static string FormatHoursFromSeconds(int? seconds) {
		if (seconds == null) {
			return "";
		}
		else {
			int iSeconds = seconds.Value;
			// For example, 75 gives "1 min 15 s". 3725 gives "1:02 h", dropping the seconds and
			// zero-padding the minutes.
			if (iSeconds < 60) {
				return iSeconds.ToString() + " s"; 
			}
			else if (iSeconds < 60*60) {
				int minutes = iSeconds / 60;
				int restSeconds = iSeconds % 60;
				return $"{minutes} min {restSeconds} s";
			}
			else {
				int hours = iSeconds / 3600;
				int restMinutes = (iSeconds % 3600) / 60;
				return $"{hours}:{restMinutes:D2} h";
			}
		}
	}

	public static string FormatHtml(string value)
	{
		if (value == null) {
			return "";	
		}
		// Encoding comes first, so the inserted <br /> tags aren't escaped.
		return System.Net.WebUtility.HtmlEncode(value).Replace("\n", "<br />");
	}

	/// <summary>
	/// Creates a deterministic hash code of the string. 
	/// </summary>
	public static string GetDeterministicHashCode(this string str)
	{
		// string.GetHashCode is randomized per process in .NET Core, and this fixed two-lane hash
		// isn't. Characters at even indexes feed hash1 and odd ones feed hash2. The break stops
		// odd-length strings from reading past the end. unchecked lets the arithmetic wrap. A null
		// string throws.
		unchecked
		{
			int hash1 = (5381 << 16) + 5381;
			int hash2 = hash1;

			for (int i = 0; i < str.Length; i += 2)
			{
				hash1 = ((hash1 << 5) + hash1) ^ str[i];
				if (i == str.Length - 1)
					break;
				hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
			}

			return (hash1 + (hash2 * 1566083941)).ToString();
		}
	}

	public static string FormatWeight(int? weightInGrams)
	{
		if (!weightInGrams.HasValue)
			return string.Empty;

		// "0.###" drops trailing zeros, so 1500 gives "1.5 kg" and 2000 gives "2 kg".
		var kg = weightInGrams.Value / 1000.0;
		return kg.ToString("0.###") + " kg";
	}
}
