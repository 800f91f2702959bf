using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Turns plain speech into pirate speak, a whole word at a time.
/// </summary>

static public class PirateTranslator
{
	static Dictionary<string, string> mWords = new Dictionary<string, string>
	{
		{ "hello", "ahoy" }, { "my", "me" }, { "you", "ye" }, { "your", "yer" }, { "is", "be" },
		{ "are", "be" }, { "yes", "aye" }, { "friend", "matey" },
	};

	static public string Translate (string text)
	{
		return Regex.Replace(text, @"\w+", delegate (Match m)
		{
			string word;
			if (!mWords.TryGetValue(m.Value.ToLower(), out word)) return m.Value;
			return char.IsUpper(m.Value[0]) ? char.ToUpper(word[0]) + word.Substring(1) : word;
		});
	}
}
