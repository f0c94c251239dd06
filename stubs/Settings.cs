// Stand-in for the Unity engine's PlayerPrefs (kept in a small JSON file under the user's
// application data folder), JsonUtility (public fields, through System.Text.Json) and
// QualitySettings (six level names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName, "PlayerPrefs.json");

		static Dictionary<string, string> Load() =>
			File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

		/// <summary>
		/// Each set reads and rewrites the whole file at once, whereas Unity keeps values in memory
		/// until PlayerPrefs.Save or quit.
		/// </summary>
		static void Set(string key, string value)
		{
			var prefs = Load();
			prefs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Load().TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public static class QualitySettings
	{
		static int level = 5;
		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
		public static int GetQualityLevel() => level;
	}
}
