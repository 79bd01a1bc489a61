// Stand-in for the Unity engine (not Unity): renderers, materials, placeholder assets, sound,
// animation, particles, lights, cameras and the UI text and button. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Texture mainTexture;
	}

	// Blank placeholder assets with a name.
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(string name)
		{
			this.name = name;
		}
	}

	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class Renderer : Component
	{
		Material shown;

		public bool enabled { get; set; } = true;

		// One material per renderer.
		public Material material
		{
			get { return shown ?? (shown = new Material()); }
			set { shown = value; }
		}

		internal override void OnClone()
		{
			if (shown != null)
				shown = new Material { mainTexture = shown.mainTexture };
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = new Color(1, 1, 1);
		public Sprite sprite;
	}

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		internal override void OnClone()
		{
			base.OnClone();
			positions = (Vector3[])positions.Clone();
		}
	}

	// Plays nothing aloud: the clips it was given to play are kept in played, for the host.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public List<AudioClip> played = new List<AudioClip>();

		public bool isPlaying
		{
			get { return false; }
		}

		public void PlayOneShot(AudioClip clip)
		{
			played.Add(clip);
		}

		// A new object at the point plays the clip and is removed after a blank clip's length, 1 s.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject player = new GameObject("One shot audio");
			player.transform.position = position;
			player.AddComponent<AudioSource>().PlayOneShot(clip);
			Destroy(player, 1);
		}

		internal override void OnClone()
		{
			played = new List<AudioClip>();
		}
	}

	public struct AnimatorStateInfo
	{
		Animator animator;

		internal AnimatorStateInfo(Animator animator)
		{
			this.animator = animator;
		}

		// True for a blank clip's length, 1 s, after the trigger of that name was set.
		public bool IsName(string name)
		{
			double set;
			return animator.triggered.TryGetValue(name, out set) && Engine.clock - set < 1;
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		internal Dictionary<string, double> triggered = new Dictionary<string, double>();
		List<(string parameter, float seconds, string function)> events = new List<(string, float, string)>();

		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			values[name] = value;
			if (value && !was)
				Fire(name);
		}

		public bool GetBool(string name)
		{
			object v;
			return values.TryGetValue(name, out v) && v is bool b && b;
		}

		public void SetFloat(string name, float value)
		{
			values[name] = value;
		}

		public float GetFloat(string name)
		{
			object v;
			return values.TryGetValue(name, out v) && v is float f ? f : 0;
		}

		public void SetTrigger(string name)
		{
			triggered[name] = Engine.clock;
			Fire(name);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(this);
		}

		// For hosts: a placeholder clip event. Each time that trigger is set, or that bool turns true,
		// the function is sent to this object that many seconds later, as a clip's event would be.
		public void AddEvent(string parameter, float seconds, string function)
		{
			events.Add((parameter, seconds, function));
		}

		void Fire(string parameter)
		{
			foreach (var e in events)
				if (e.parameter == parameter)
					Engine.After(this, e.seconds, () => gameObject.SendMessage(e.function));
		}

		internal override void OnClone()
		{
			values = new Dictionary<string, object>(values);
			triggered = new Dictionary<string, double>(triggered);
		}
	}

	// Legacy clip player: each blank clip lasts 1 s.
	public class Animation : Behaviour
	{
		// For hosts: the name of the clip that Play() plays.
		public string clip;
		string current;
		double started;
		List<string> queued = new List<string>();

		public void Play()
		{
			Play(clip);
		}

		public void Play(string animation)
		{
			queued.Clear();
			current = animation;
			started = Engine.clock;
		}

		public void PlayQueued(string animation)
		{
			if (Current() == null)
				Play(animation);
			else
				queued.Add(animation);
		}

		public bool IsPlaying(string name)
		{
			return name != null && Current() == name;
		}

		string Current()
		{
			while (current != null && Engine.clock >= started + 1)
			{
				started += 1;
				current = queued.Count > 0 ? queued[0] : null;
				if (queued.Count > 0)
					queued.RemoveAt(0);
			}
			return current;
		}

		internal override void OnClone()
		{
			queued = new List<string>(queued);
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Light : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);

		// The first enabled camera whose object is tagged MainCamera.
		public static Camera main
		{
			get { return Engine.All<Camera>().Find(c => c.enabled && c.tag == "MainCamera"); }
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}
}
