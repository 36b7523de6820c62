// Stand-in for I2 Localization (I2.Loc): LocalizationManager and its language source, the asset Assets/I2Languages.json.
// The source is loaded once, on first use, with Resources.Load<LanguageSourceAsset>("I2Languages"), in the engine stand-in's asset format:
// {"type":"I2.Loc.LanguageSourceAsset", "mLanguages":[{"Name":"English","Code":"en-US"},...],
//  "mTerms":[{"Term":"QuitGame/Title","TermType":"Text","Languages":["<text in mLanguages[0]>","<text in mLanguages[1]>",...]},...]}.
// The first language is the default. A term with no text in the current language gives the first language's text; an unknown term gives "".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	[Serializable]
	public class LanguageData
	{
		public string Name;
		public string Code;
	}

	[Serializable]
	public class TermData
	{
		public string Term;
		public eTermType TermType = eTermType.Text;
		public string Description;
		public string[] Languages = new string[0];
	}

	public class LanguageSourceAsset : ScriptableObject
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		public List<TermData> mTerms = new List<TermData>();
	}

	public static class LocalizationManager
	{
		public const string SOURCE_PATH = "I2Languages";

		private static LanguageSourceAsset mSource;
		private static Dictionary<string, TermData> mTerms;
		private static int mLanguageIndex = -1;

		public static string CurrentLanguage
		{
			get { LoadSource(); return mLanguageIndex < 0 ? string.Empty : mSource.mLanguages[mLanguageIndex].Name; }
			set { LoadSource(); SetLanguage(mSource.mLanguages.FindIndex(l => l.Name == value)); }
		}

		// Setting an unknown code keeps the current language, as I2 does.
		public static string CurrentLanguageCode
		{
			get { LoadSource(); return mLanguageIndex < 0 ? string.Empty : mSource.mLanguages[mLanguageIndex].Code; }
			set { LoadSource(); SetLanguage(mSource.mLanguages.FindIndex(l => l.Code == value)); }
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true)
		{
			LoadSource();
			TermData term;
			if (string.IsNullOrEmpty(Term) || !mTerms.TryGetValue(Term, out term) || term.Languages == null)
				return string.Empty;
			if (mLanguageIndex >= 0 && mLanguageIndex < term.Languages.Length && !string.IsNullOrEmpty(term.Languages[mLanguageIndex]))
				return term.Languages[mLanguageIndex];
			return term.Languages.Length > 0 && term.Languages[0] != null ? term.Languages[0] : string.Empty;
		}

		private static void SetLanguage(int aIndex)
		{
			if (aIndex >= 0)
				mLanguageIndex = aIndex;
		}

		private static void LoadSource()
		{
			if (mTerms != null)
				return;
			mSource = Resources.Load<LanguageSourceAsset>(SOURCE_PATH);
			if (mSource == null)
			{
				Debug.LogError("I2 Localization: no language source " + SOURCE_PATH);
				mSource = ScriptableObject.CreateInstance<LanguageSourceAsset>();
			}
			mTerms = new Dictionary<string, TermData>();
			foreach (TermData term in mSource.mTerms)
				mTerms[term.Term] = term;
			mLanguageIndex = mSource.mLanguages.Count > 0 ? 0 : -1;
		}
	}
}
