// Stand-in for the Unity engine's audio and Animator. Nothing is heard: a source counts as
// playing for its clip's length, and an animator clip bound by the host plays for its length while
// its parameter holds, then sends its events as SendMessage("Animation_onEnded", name).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public enum AudioRolloffMode { Linear }

	public static class AudioListener
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		bool playing, paused;
		float played;

		public bool isPlaying => playing && !paused;
		public void Play() { playing = clip != null; paused = false; played = 0; }
		public void Stop() => playing = false;
		public void Pause() => paused = true;
		public void UnPause() => paused = false;

		internal override void Tick()
		{
			if (!isPlaying || AudioListener.pause) return;
			played += Time.unscaledDeltaTime;
			if (played >= clip.length) playing = false;
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>Host side: a clip that plays while parameter holds and sends events at its end.</summary>
		[System.Serializable] public class Clip { public string parameter; public float length; public string[] events; public float time; }

		public bool applyRootMotion;
		public List<Clip> clips = new List<Clip>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void AddClip(string parameter, float length, params string[] events) => clips.Add(new Clip { parameter = parameter, length = length, events = events });
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is true;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetTrigger(string name) => parameters[name] = "trigger";

		internal override void Tick()
		{
			foreach (var clip in clips)
			{
				parameters.TryGetValue(clip.parameter, out var v);
				if (!(v is true) && !(v is "trigger")) { clip.time = 0; continue; }
				clip.time += Time.deltaTime;
				if (clip.time < clip.length) continue;
				clip.time = 0;
				if (v is "trigger") parameters.Remove(clip.parameter);
				foreach (var e in clip.events) SendMessage("Animation_onEnded", e);
			}
		}
	}
}
