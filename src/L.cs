/// <summary>
/// The current Localization and its look-ups. Init must run before any text is asked for
/// (Options.Init does it).
/// </summary>
public static class L
{
	public static Localization Localization { get; private set; }

	/// <summary>
	/// Loads the given language; an unknown one falls back to english.
	/// </summary>
	public static void Init(string language)
	{
		Localization = new Localization(language);
	}

	/// <summary>
	/// The key's text, formatted with the args when there are any: "{0}" in the text takes args[0].
	/// </summary>
	public static string _(string key, params object[] args)
	{
		string text = Localization.GetString(key);
		return args.Length > 0 ? string.Format(text, args) : text;
	}

	/// <summary>
	/// The same for long texts, whose line breaks the locale file writes as \n.
	/// </summary>
	public static string __(string key, params object[] args)
	{
		return _(key, args).Replace("\\n", "\n");
	}
}
