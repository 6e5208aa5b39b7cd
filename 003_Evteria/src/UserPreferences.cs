/*
 * Stores user settings as key/value pairs in one private Android shared-preferences file,
 * "MySharedPrefs", opened through the application context. Each static property is tied to one key
 * constant and reads or writes through the private helpers at the bottom. Setters commit right
 * away, so the value is saved before the setter returns. Boolean settings are saved as the strings
 * "true" and "false", not as booleans. Each getter applies its own default when its key is
 * missing.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using System.Text;

namespace Evteria
{
	/// <summary>
	/// This class sets and gets sets of data that the  user has saved.
	/// </summary>
	public class UserPreferences
	{
		/// <summary>
		/// The key for save preferences
		/// </summary>
		public static readonly string CultureKey = "UserCulture";
		/// <summary>
		/// These strings are the stored key names, so renaming one leaves values already saved
		/// under the old name unreachable.
		/// </summary>
		public static readonly string PasswordKey = "UserPassword";
		public static readonly string AutoPasswordKey = "UserAutoPassword";
		public static readonly string SecurityQuestionKey = "UserSecurityQuestion";
		public static readonly string SecurityAnswerKey = "UserSecurityAnswer";
		public static readonly string StartupPageKey = "UserStartupPage";
		public static readonly string StartupPageIdKey = "UserStartupId";
		public static readonly string StartupPageNameKey = "UserStartupName";
		public static readonly string SoundKey = "Sound";
		public static readonly string ShowTouchKey = "ShowTouch";
		public static readonly string SharePathKey = "SharePath";

		public static string Culture
		{
			set
			{
				SetString(CultureKey, value);
			}
			get
			{
				return GetString(CultureKey);
			}
		}
		public static string Password
		{
			set
			{
				SetString(PasswordKey, value);
			}
			get
			{
				return GetString(PasswordKey);
			}
		}
		public static bool AutoPassword
		{
			set
			{
				SetString(AutoPasswordKey, value ? "true" : "false");
			}
			get
			{
				// A missing or empty value counts as true, so auto-password stays on until it is
				// set to false; any other text besides "true", such as "TRUE", reads as false.
				var value = GetString(AutoPasswordKey);
				if (string.IsNullOrEmpty(value) || value == "true")
					return true;
				return false;
			}
		}
		public static string SecurityQuestion
		{
			set
			{
				SetString(SecurityQuestionKey, value);
			}
			get
			{
				return GetString(SecurityQuestionKey);
			}
		}
		public static string SecurityAnswer
		{
			set
			{
				SetString(SecurityAnswerKey, value);
			}
			get
			{
				return GetString(SecurityAnswerKey);
			}
		}
		public static bool Sound
		{
			set
			{
				SetString(SoundKey, value ? "true" : "false");
			}
			get
			{
				var value = GetString(SoundKey);
				// Only the exact string "false" turns sound off; a value never saved (null) or any
				// other text reads as true.
				if (value == "false")
					return false;
				return true;
			}
		}
		public static bool ShowTouch
		{
			set
			{
				SetString(ShowTouchKey, value ? "true" : "false");
			}
			get
			{
				var value = GetString(ShowTouchKey);
				// Same rule as Sound: touches are shown unless exactly "false" was stored.
				if (value == "false")
					return false;
				return true;
			}
		}
		

		public static string StartupPage
		{
			set
			{
				SetString(StartupPageKey, value);
			}
			get
			{
				var value = GetString(StartupPageKey);
				// Null or empty falls back to "Favorites", so this getter never returns an empty
				// page.
				if (string.IsNullOrEmpty(value))
					value = "Favorites";
				return value;
			}
		}
		public static int StartupPageId
		{
			set
			{
				SetInt(StartupPageIdKey, value);
			}
			get
			{
				// Returns 0 when no id has been saved.
				return GetInt(StartupPageIdKey);
			}
		}
		public static string StartupPageName
		{
			set
			{
				SetString(StartupPageNameKey, value);
			}
			get
			{
				var value = GetString(StartupPageNameKey);
				if (string.IsNullOrEmpty(value))
					value = "Favorites";
				return value;
			}
		}

		public static string SharePath
		{
			set
			{
				SetString(SharePathKey, value);
			}
			get
			{
				return GetString(SharePathKey);
			}
		}

		#region private methods
		private static void SetString(string key, string value)
		{
			// Commit writes synchronously, so it blocks the calling thread until the preferences
			// are stored.
			ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("MySharedPrefs", FileCreationMode.Private).Edit();

			editor.PutString(key, value);
			editor.Commit();
		}

		private static string GetString(string key, string defValue = null)
		{
			// Returns defValue (null by default) when the key is absent, and the plain string
			// getters such as Culture and Password pass that null straight to callers.
			return Application.Context.GetSharedPreferences("MySharedPrefs", FileCreationMode.Private).
				GetString(key, defValue);
		}
		private static void SetInt(string key, int value)
		{
			ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("MySharedPrefs", FileCreationMode.Private).Edit();

			editor.PutInt(key, value);
			editor.Commit();
		}
		private static int GetInt(string key, int defValue = 0)
		{
			return Application.Context.GetSharedPreferences("MySharedPrefs", FileCreationMode.Private).
				GetInt(key, defValue);
		}
		#endregion
	}
}
