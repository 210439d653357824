namespace PsmGame
{
	static class Locale
	{
		static Locale()
		{
			LanguageID = LanguageID.English;
			// The index must match the numeric value of LanguageID, because GetCurrentLanguageName
			// indexes this array directly.
			LanguageNames = new string[] { "English", "日本語", "Français", "Deutsch", "Nederlands", "Português", "Test Language" };
		}

		public static LanguageID LanguageID
		{
            set
			{
				// Change languages so that the correct strings are used
				switch (value)
				{
					// Any value without its own case, including Test, gets English strings, while
					// m_languageID still records the value that was passed in.
					default:							Strings = new EnglishLanguageStrings();			break;
					case LanguageID.Japansese:			Strings = new JapaneseLanguageStrings();		break;
					case LanguageID.French:				Strings = new FrenchLanguageStrings();			break;
					case LanguageID.German:				Strings = new GermanLanguageStrings();			break;
					case LanguageID.Dutch:				Strings = new DutchLanguageStrings();			break;
					case LanguageID.PortugueseBrazil:	Strings = new PortugueseBrazilLanguageStrings();break;
				}

				m_languageID = value;
			}
            
            get { return m_languageID; }
		}

		public static string[] LanguageNames { get; private set; }

		public static LanguageStrings Strings { get; set; }

		public static LanguageID ConvertToLanguageID(int languageIDInt)
		{
			// Assumes Test is the last enum value and counts only the languages before it, so Test is
			// never returned. Wrapping lets -1 map to the last of them, which allows cycling
			// backwards in settings.
			int languageCount = (int)LanguageID.Test;

            return (LanguageID)((languageIDInt + languageCount) % languageCount);
		}

		public static string GetCurrentLanguageName()
		{
			return LanguageNames[(int)LanguageID];
		}

		public static string GetStageString(StageID stageID)
		{
			switch (stageID)
			{
				case StageID.Small:		return Strings.StageSmall;
				case StageID.Medium:	return Strings.StageMedium;
				case StageID.Large:		return Strings.StageLarge;

				// Any new stage ID needs a case here, or this throws.
				default: throw new System.Exception("unhandled stage ID " + stageID);
			}
		}
        
        static LanguageID m_languageID;		
	}
}
