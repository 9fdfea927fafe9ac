// Stand-in for the Unity engine: art, sound and cameras hold their values and draw or play nothing; not Unity.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Sprite : Object
	{
		public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Renderer : Component
	{
		private Material own;

		public bool enabled { get; set; } = true;

		// Each renderer gets its own material on first use, as Unity's renderer.material does.
		public Material material
		{
			get
			{
				if (own == null)
				{
					own = new Material { name = gameObject.name + " (Instance)" };
				}
				return own;
			}
			set { own = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// Nothing plays: Play and Stop only set isPlaying.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					if (go.tag == "MainCamera" && go.IsActiveLive)
					{
						foreach (Component c in go.components)
						{
							if (c is Camera cam && cam.enabled)
							{
								return cam;
							}
						}
					}
				}
				return null;
			}
		}
	}
}
