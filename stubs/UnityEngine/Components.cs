// Stand-in for the Unity engine's built-in components and assets (rendering, animation, particles,
// audio, 2D physics bodies and colliders): only what src/ calls, with their state readable. Nothing is
// drawn or heard; the physics is in EngineHost.cs.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public enum FilterMode { Point, Bilinear }
	public enum RenderTextureFormat { ARGB32 }

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class RenderTexture : Texture
	{
		public readonly int width, height;
		public RenderTexture(int _width, int _height, int _depth, RenderTextureFormat _format) { width = _width; height = _height; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		readonly Dictionary<int, Vector3> vectors = new Dictionary<int, Vector3>();
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		public void SetVector(int _id, Vector3 _value) => vectors[_id] = _value;
		public void SetFloat(int _id, float _value) => floats[_id] = _value;
		public float GetFloat(int _id) => floats.TryGetValue(_id, out float f) ? f : 0;
	}

	public static class Shader
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string _name) => ids.TryGetValue(_name, out int id) ? id : ids[_name] = ids.Count + 1;
	}

	// Blit draws nothing; each call of this frame is recorded.
	public static class Graphics
	{
		public static readonly List<(Texture source, RenderTexture destination, Material material)> blits = new List<(Texture, RenderTexture, Material)>();
		public static void Blit(Texture _source, RenderTexture _destination) => Blit(_source, _destination, null);
		public static void Blit(Texture _source, RenderTexture _destination, Material _material) => blits.Add((_source, _destination, _material));
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public string state = "";
		public void Play(string _state) => state = _state;
	}

	public class AudioClip : Object
	{
		public readonly float length;
		public AudioClip(string _name, float _length) { name = _name; length = _length; }
	}

	// Plays nothing: a source counts as playing until its clip's length has passed, unless it loops.
	public class AudioSource : Behaviour
	{
		public static readonly List<string> played = new List<string>();

		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public bool loop, mute;
		public float volume = 1f, pitch = 1f, spatialBlend;
		bool playing;
		double startedAt;

		public bool isPlaying => playing && !(clip is null) && (loop || EngineHost.realTime - startedAt < clip.length);

		public void Play()
		{
			playing = true;
			startedAt = EngineHost.realTime;
			if (!(clip is null)) played.Add(clip.name);
		}

		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip _clip) => played.Add(_clip.name);
	}

	// No gravity and no collision response: a body moves where it is put, or by its velocity.
	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		public void MovePosition(Vector2 _position) => position = _position;
		public void AddForce(Vector2 _force) => velocity += _force * Time.fixedDeltaTime;
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	// Keeps the exposed parameters that are set, readable with GetFloat.
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string _name, float _value)
		{
			parameters[_name] = _value;
			return true;
		}

		public bool GetFloat(string _name, out float _value) => parameters.TryGetValue(_name, out _value);
	}
}
