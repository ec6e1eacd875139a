// Stand-in for the Unity engine (UnityEngine): sound, printed in place of the speaker, and the animation,
// particle and rendering components, which keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public float minDistance, dopplerLevel, pitch = 1f;
		bool looping;
		float end;

		/// <summary>
		/// Until a started clip's length has passed in unscaled time, or until Stop when looping.
		/// </summary>
		public bool isPlaying => looping || Time.unscaledTime < end;

		public void Play()
		{
			Debug.Log("sound: " + clip.name);
			looping = loop;
			end = Time.unscaledTime + clip.length;
		}

		public void PlayOneShot(AudioClip c, float volume)
		{
			Debug.Log("sound: " + c.name + " at volume " + volume.ToString("0.00"));
			end = Math.Max(end, Time.unscaledTime + c.length);
		}

		public void Stop()
		{
			Debug.Log("sound stopped: " + clip.name);
			looping = false;
			end = 0f;
		}
	}

	/// <summary>
	/// Keeps its triggers and bools and stays in its layer's default state.
	/// </summary>
	public class Animator : Component
	{
		public List<string> triggers = new List<string>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
		public void Play(string stateName, int layer, float normalizedTime) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();

		public static int StringToHash(string name)
		{
			int hash = 17;
			foreach (char c in name)
				hash = hash * 31 + c;
			return hash;
		}

		internal override void Copied()
		{
			triggers = new List<string>();
			bools = new Dictionary<string, bool>();
		}
	}

	public struct AnimatorStateInfo
	{
		public bool IsName(string name) => name == "Default" || name == "Base.Default";
		public int nameHash => Animator.StringToHash("Base.Default");
	}

	public class ParticleSystem : Component
	{
		public float emissionRate;
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material material = new Material();

		internal override void Copied() { material = new Material { mainTexture = material.mainTexture }; }
	}
}
