// Stands in for the Unity 3.x engine: textures, materials, text assets, audio, animation, particles, renderers, meshes, gizmos.
// Plain holders of what the code sets and reads: nothing is drawn or played.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB2 = 30, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4 }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Texture : Object
	{
		public int width, height, anisoLevel = 1;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.ARGB32;
		public byte[] bytes;
		Color[] pixels;

		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		Color[] Pixels()
		{
			if (pixels == null || pixels.Length != width * height)
			{
				pixels = new Color[width * height];
				for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
			}
			return pixels;
		}

		/// <summary>
		/// Coordinates outside the texture are always clamped here, whatever wrapMode says, while
		/// Unity clamps or repeats them according to the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return Pixels()[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && x < width && y >= 0 && y < height) Pixels()[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])Pixels().Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels(), Math.Min(colors.Length, width * height)); }
		public void Apply() { }

		// Keeps the bytes; a PNG gives its size.
		public bool LoadImage(byte[] data)
		{
			bytes = data;
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			// This always returns true and never decodes pixels, so after a size change GetPixels
			// gives all white. Unity decodes PNG or JPG data and returns false when the data
			// cannot be loaded.
			return true;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
	}

	public class TextAsset : Object
	{
		public string text;
		public byte[] bytes;
		public override string ToString() { return text; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// This is a box at the object's position sized by its lossyScale, not the world bounds of
		/// the drawn mesh as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return enabled && gameObject.active; } }
	}

	public class MeshRenderer : Renderer { }

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AnimationClip : Object
	{
		public float length, frameRate = 30f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	// Animations end at once: Play records the state and nothing stays playing.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] { get { AnimationState s; States().TryGetValue(name, out s); return s; } }

		Dictionary<string, AnimationState> States()
		{
			if (clip != null && !states.ContainsKey(clip.name)) states[clip.name] = new AnimationState { name = clip.name, clip = clip, wrapMode = wrapMode };
			return states;
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s;
			if (!States().TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
			s.enabled = true;
			s.time = 0f;
			return true;
		}
		public void Stop() { foreach (AnimationState s in States().Values) s.enabled = false; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
		public bool isPlaying { get { return false; } }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States().Values).GetEnumerator(); }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public float minEmission, maxEmission;
		public void Emit() { }
		public void Emit(int count) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
