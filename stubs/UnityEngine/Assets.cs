// Stand-in for the Unity engine: assets (Sprite, TextAsset, AudioClip, Material) and engine components (renderers, camera, canvas, audio).
using System.Collections.Generic;

namespace UnityEngine
{
	// A blank placeholder: 100x100 pixels at 100 pixels per unit.
	public sealed class Sprite : Object
	{
		internal Sprite( string name ) { this.name = name; }

		public Rect rect { get { return new Rect( 0, 0, 100, 100 ); } }
		public float pixelsPerUnit { get { return 100; } }
		public Bounds bounds { get { return new Bounds { size = new Vector3( 1, 1, 0 ) }; } }
	}

	public class TextAsset : Object
	{
		private readonly string content;

		public TextAsset( string text ) { content = text; }

		public string text { get { return content; } }
	}

	// No sound: a named placeholder.
	public sealed class AudioClip : Object
	{
		internal AudioClip( string name ) { this.name = name; }
	}

	// A colour store: color is "_Color".
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() { name = "Material"; }
		public Material( Material source ) { name = source.name; colors = new Dictionary<string, Color>( source.colors ); }

		public Color color { get { return GetColor( "_Color" ); } set { SetColor( "_Color", value ); } }
		public Color GetColor( string name ) { return colors.TryGetValue( name, out Color c ) ? c : Color.white; }
		public void SetColor( string name, Color value ) { colors[ name ] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] private Material m_Material;
		private bool own;

		// Reading material gives this renderer its own copy, so recolouring leaves the shared one alone.
		public Material material {
			get {
				if ( !own ) {
					m_Material = m_Material == null ? new Material() : new Material( m_Material );
					own = true;
				}
				return m_Material;
			}
			set { m_Material = value; own = false; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	// No physics: plain values.
	public class Rigidbody2D : Component
	{
		[SerializeField] private float m_GravityScale = 1;
		[SerializeField] private Vector2 m_Velocity;

		public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
	}

	// Identity mappings: world, viewport and screen are one space here.
	public class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint( Vector3 position ) { return position; }
		public Vector3 ViewportToWorldPoint( Vector3 position ) { return position; }
		public Vector3 WorldToViewportPoint( Vector3 position ) { return position; }
	}

	[RequireComponent( typeof( RectTransform ) )]
	public class Canvas : Behaviour
	{
		[SerializeField] private int m_SortingOrder;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	// No sound is made.
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1;
		[SerializeField] private bool m_Loop;
		[SerializeField] private bool m_PlayOnAwake = true;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		public void Play() { }
		public void PlayDelayed( float delay ) { }
		public void Stop() { }
	}
}
