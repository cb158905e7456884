/*
 * Exposes fixed translation terms as static string properties. Each getter passes a literal term
 * key to Get, which forwards every argument unchanged to LocalizationManager.GetTranslation, so
 * each property read is one lookup with Get's default options.
 */
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		/// <summary>
		/// Defaults: RTL fixing on, line length 0, RTL numbers ignored, parameters not applied, no
		/// local parameter root and no language override. Terms without a property can be fetched
		/// by calling Get directly with their key.
		/// </summary>
		public static string Get(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null) {
		    return LocalizationManager.GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
		}

		/// <summary>
		/// The key must match the stored term exactly; the property name is the key with its dot
		/// replaced by an underscore, for example "GameScreen.Level" becomes GameScreen_Level.
		/// </summary>
		public static string GameScreen_Level
		{
			get
			{
				return Get("GameScreen.Level");
			}
		}
		/// <summary>
		/// The Tutorial group shares the "Tutorial." prefix; renaming a term in the source requires
		/// changing the literal here too, or the lookup fails to find it.
		/// </summary>
		public static string Tutorial_AboutContating
		{
			get
			{
				return Get("Tutorial.AboutContating");
			}
		}
		public static string Tutorial_AboutCorners
		{
			get
			{
				return Get("Tutorial.AboutCorners");
			}
		}
		public static string Tutorial_AlsoGood
		{
			get
			{
				return Get("Tutorial.AlsoGood");
			}
		}
		public static string Tutorial_AlsoLikeThis
		{
			get
			{
				return Get("Tutorial.AlsoLikeThis");
			}
		}
		public static string Tutorial_ButAtLeastOneOnRiver
		{
			get
			{
				return Get("Tutorial.ButAtLeastOneOnRiver");
			}
		}
		public static string Tutorial_Congratulations
		{
			get
			{
				return Get("Tutorial.Congratulations");
			}
		}
		public static string Tutorial_FirstTownCongrats
		{
			get
			{
				return Get("Tutorial.FirstTownCongrats");
			}
		}
		public static string Tutorial_Fix
		{
			get
			{
				return Get("Tutorial.Fix");
			}
		}
		public static string Tutorial_Good
		{
			get
			{
				return Get("Tutorial.Good");
			}
		}
		public static string Tutorial_LetsPopulate
		{
			get
			{
				return Get("Tutorial.LetsPopulate");
			}
		}
		public static string Tutorial_LetsTrySomething
		{
			get
			{
				return Get("Tutorial.LetsTrySomething");
			}
		}
		public static string Tutorial_ManyRivers
		{
			get
			{
				return Get("Tutorial.ManyRivers");
			}
		}
		public static string Tutorial_NeedClear
		{
			get
			{
				return Get("Tutorial.NeedClear");
			}
		}
		public static string Tutorial_NeedPlayAlone
		{
			get
			{
				return Get("Tutorial.NeedPlayAlone");
			}
		}
		public static string Tutorial_Nice
		{
			get
			{
				return Get("Tutorial.Nice");
			}
		}
		public static string Tutorial_Oops
		{
			get
			{
				return Get("Tutorial.Oops");
			}
		}
		public static string Tutorial_ThatsRight
		{
			get
			{
				return Get("Tutorial.ThatsRight");
			}
		}
		public static string Tutorial_Welcome
		{
			get
			{
				return Get("Tutorial.Welcome");
			}
		}
		public static string Tutorial_YouCanSwipe
		{
			get
			{
				return Get("Tutorial.YouCanSwipe");
			}
		}
		public static string Tutorial_YouDoingWell
		{
			get
			{
				return Get("Tutorial.YouDoingWell");
			}
		}
		/// <summary>
		/// Keys are not in alphabetical order, so search for the literal when adding or renaming a
		/// term.
		/// </summary>
		public static string Tutorial_AboutNumbers
		{
			get
			{
				return Get("Tutorial.AboutNumbers");
			}
		}
		public static string Tutorial_LetsBuildIt
		{
			get
			{
				return Get("Tutorial.LetsBuildIt");
			}
		}
		public static string Tutorial_RiverNeedsJustOneTown
		{
			get
			{
				return Get("Tutorial.RiverNeedsJustOneTown");
			}
		}
		/// <summary>
		/// The LevelSelection terms follow the same pattern with their own prefix.
		/// </summary>
		public static string LevelSelection_ComingSoon
		{
			get
			{
				return Get("LevelSelection.ComingSoon");
			}
		}
		/// <summary>
		/// Read with Get's defaults, so applyParameters is false for this term.
		/// </summary>
		public static string LevelSelection_Price
		{
			get
			{
				return Get("LevelSelection.Price");
			}
		}
		/// <summary>
		/// The key prefix is only part of the term name; nothing here limits this property to one
		/// platform.
		/// </summary>
		public static string Android_BuyNoAdsToastMessage
		{
			get
			{
				return Get("Android.BuyNoAdsToastMessage");
			}
		}
	}
}
