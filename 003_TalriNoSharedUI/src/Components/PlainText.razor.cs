/*
 * Turns plain text into HTML for display. Each line becomes either a YouTube embed or HTML-encoded
 * text whose URLs are turned into anchors, and every line ends with a <br />. The conversion runs
 * in the text parameter setter, only when the value changes, and the result is cached in
 * mConvertedText.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Components;
public partial class PlainText : ComponentBase
{
	#region Text
	[Inject]
	private iClientService ClientService { get; set; }
	private const string LINK_PATTERN = @"((https?)+\:\/\/)[^\s]+";
	private const int MAX_PATH_LENGTH = 20;
	private string mText = "";
	private string mConvertedText = "";
	[Parameter]
	public string text
	{
		get
		{
			return this.mText;
		}
		set
		{
			if (this.mText != value)
			{
				this.mText = value;
				this.mConvertedText = this.Process(this.mText);
			}
		}
	}

	private string Process(string text)
	{
		// Null or empty input is returned as is, without any <br />.
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
		StringBuilder result = new StringBuilder();

		foreach (string line in lines)
		{
			// Zkusit namapovat řádek jako YouTube odkaz
			string iframe = YoutubeUrlToIframe(line.Trim());
			if (!string.IsNullOrEmpty(iframe))
			{
				result.Append(iframe);
			}
			else
			{
				// Normální textový řádek
				result.Append(ProcessLine(line));
			}

			result.Append("<br />");
		}

		return result.ToString();
	}

	private string ProcessLine(string line)
	{
		if (string.IsNullOrWhiteSpace(line))
		{
			return string.Empty;
		}

		// HTML enkódování obsahu
		line = HttpUtility.HtmlEncode(line);

		// Převod URL na anchor
		line = Regex.Replace(
			line,
			LINK_PATTERN,
			new MatchEvaluator(CreateLink),
			RegexOptions.IgnoreCase
		);

		return line;
	}

	private static string CreateLink(Match m)
	{
		string url = m.Value;
		string trailingChars = url.TrimEnd(',', '.', ')', ']', ';', ':');
		var hasTrimmedChars = (trailingChars != url);
		string display = trailingChars;
		try
		{
			Uri uri = new Uri(trailingChars);
			// The shown text is the host plus the path and query. The path is left out when it is
			// only "/" and is cut to 20 characters with an ellipsis when longer. If Uri parsing
			// throws, the trimmed URL itself is shown.
			display = uri.Host + (((uri.PathAndQuery?.Length ?? 0) > 1) ? ((uri.PathAndQuery.Length <= MAX_PATH_LENGTH) ? uri.PathAndQuery : uri.PathAndQuery.Substring(0, MAX_PATH_LENGTH) + "&hellip;") : "");
		}
		catch { }

		string markup = $"<a href=\"{trailingChars}\" target=\"_blank\" title=\"{trailingChars}\">{display}</a>";
		if (hasTrimmedChars)
		{
			markup += url.Substring(trailingChars.Length, url.Length - trailingChars.Length);
		}
		return markup;
	}

	private string YoutubeUrlToIframe(string input)
	{
		if (string.IsNullOrEmpty(input)) return null;

		// Matches only when the whole trimmed line is a YouTube watch, embed, shorts or youtu.be
		// link, and captures the 11-character video ID in group 1.
		var regex = new Regex(
			@"^(?:https?:\/\/)?(?:www\.)?(?:youtube\.com\/(?:watch\?(?:.*&)?v=|embed\/|shorts\/)|youtu\.be\/)([A-Za-z0-9_-]{11})(?:[^\s]*)?$",
			RegexOptions.IgnoreCase);

		var match = regex.Match(input);
		if (match.Success)
		{
			string videoId = match.Groups[1].Value;
			// allowfullscreen is added only when the client service reports that full screen is
			// enabled.
			var fullScreenEnable = ClientService.IsFullScreenEnable();

			return
				"<div class='videoWrapper'>" +
					"<iframe title='YouTube video player' src='https://www.youtube.com/embed/" + videoId + "' frameborder='0'" +
					" allow='accelerometer; autoplay; clipboard-write; encrypted-media; gyroscope; picture-in-picture'" +
					(fullScreenEnable ? " allowfullscreen" : "") +
					"></iframe>" +
				"</div>";
		}

		return null;
	}
	#endregion
}
