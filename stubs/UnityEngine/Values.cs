// Stand-in for the Unity engine: value types (vectors, colour, rect, curve) and Mathf/Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y ) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
		public static Vector2 one { get { return new Vector2( 1, 1 ); } }
		public float magnitude { get { return (float)Math.Sqrt( x * x + y * y ); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2( x / m, y / m ) : zero; } }

		public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
		public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
		public static Vector2 operator *( Vector2 a, float d ) { return new Vector2( a.x * d, a.y * d ); }
		/// <summary>
		/// Compares each component exactly, unlike Unity, whose Vector2 == treats vectors less than
		/// about 1e-5 apart as equal. Here Equals and == give the same answer, while in Unity only
		/// Equals is exact.
		/// </summary>
		public static bool operator ==( Vector2 a, Vector2 b ) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=( Vector2 a, Vector2 b ) { return !( a == b ); }
		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }

		public override bool Equals( object o ) { return o is Vector2 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine( x, y ); }
		public override string ToString() { return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y ) { this.x = x; this.y = y; z = 0; }
		public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		/// <summary>
		/// Compares exactly, unlike Unity, whose Vector3 == also treats vectors less than about
		/// 1e-5 apart as equal.
		/// </summary>
		public static bool operator ==( Vector3 a, Vector3 b ) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=( Vector3 a, Vector3 b ) { return !( a == b ); }

		public override bool Equals( object o ) { return o is Vector3 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z ); }
		public override string ToString() { return "(" + x.ToString( "F1" ) + ", " + y.ToString( "F1" ) + ", " + z.ToString( "F1" ) + ")"; }
	}

	// Kept as Euler angles in degrees: the game only stores, copies and builds rotations.
	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
		public Vector3 eulerAngles { get; set; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b ) { this.r = r; this.g = g; this.b = b; a = 1; }
		public Color( float r, float g, float b, float a ) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color( 1, 1, 1 ); } }
		public static Color black { get { return new Color( 0, 0, 0 ); } }
		public static Color red { get { return new Color( 1, 0, 0 ); } }
		public static Color green { get { return new Color( 0, 1, 0 ); } }
		public static Color blue { get { return new Color( 0, 0, 1 ); } }
		public static Color yellow { get { return new Color( 1, 0.92f, 0.016f ); } }
		public static Color cyan { get { return new Color( 0, 1, 1 ); } }
		public static Color magenta { get { return new Color( 1, 0, 1 ); } }
		public static Color gray { get { return new Color( 0.5f, 0.5f, 0.5f ); } }
		public static Color clear { get { return new Color( 0, 0, 0, 0 ); } }

		/// <summary>
		/// Compares each channel exactly, unlike Unity, which compares colours as Vector4 and so
		/// treats nearly equal colours as equal.
		/// </summary>
		public static bool operator ==( Color x, Color y ) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=( Color x, Color y ) { return !( x == y ); }
		public override bool Equals( object o ) { return o is Color c && this == c; }
		public override int GetHashCode() { return HashCode.Combine( r, g, b, a ); }
	}

	public struct Rect
	{
		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
	}

	[Serializable]
	public class RectOffset
	{
		[SerializeField] private int m_Left;
		[SerializeField] private int m_Right;
		[SerializeField] private int m_Top;
		[SerializeField] private int m_Bottom;

		public int left { get { return m_Left; } set { m_Left = value; } }
		public int right { get { return m_Right; } set { m_Right = value; } }
		public int top { get { return m_Top; } set { m_Top = value; } }
		public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
	}

	public struct Bounds
	{
		public Vector3 size { get; set; }
	}

	public struct Keyframe
	{
		// The tangents are not kept: Evaluate is linear.
		public Keyframe( float time, float value, float inTangent, float outTangent )
		{
			this.time = time; this.value = value;
		}

		public float time { get; set; }
		public float value { get; set; }
	}

	// Evaluate interpolates linearly between keys.
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Keys;

		public AnimationCurve( params Keyframe[] keys ) { m_Keys = keys ?? new Keyframe[ 0 ]; }

		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } }
		public int length { get { return m_Keys.Length; } }

		public float Evaluate( float time )
		{
			if ( m_Keys.Length == 0 ) return 0;
			if ( time <= m_Keys[ 0 ].time ) return m_Keys[ 0 ].value;
			for ( int i = 1; i < m_Keys.Length; i++ ) {
				Keyframe k0 = m_Keys[ i - 1 ], k1 = m_Keys[ i ];
				if ( time <= k1.time ) {
					float span = k1.time - k0.time;
					return span <= 0 ? k1.value : k0.value + ( k1.value - k0.value ) * ( time - k0.time ) / span;
				}
			}
			return m_Keys[ m_Keys.Length - 1 ].value;
		}
	}

	public static class Mathf
	{
		public static float Abs( float f ) { return Math.Abs( f ); }
		public static int Abs( int i ) { return Math.Abs( i ); }
		public static float Sin( float f ) { return (float)Math.Sin( f ); }
		public static float Cos( float f ) { return (float)Math.Cos( f ); }
		public static float Floor( float f ) { return (float)Math.Floor( f ); }
		public static int FloorToInt( float f ) { return (int)Math.Floor( f ); }
		public static int Min( int a, int b ) { return Math.Min( a, b ); }
		public static int Max( int a, int b ) { return Math.Max( a, b ); }
		public static int Clamp( int value, int min, int max ) { return value < min ? min : value > max ? max : value; }
	}

	public static class Random
	{
		private static System.Random rnd = new System.Random();

		// max excluded
		public static int Range( int min, int max ) { return max <= min ? min : rnd.Next( min, max ); }
	}
}
