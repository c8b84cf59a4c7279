// Stand-in for the Unity engine: the object model (Object, GameObject, components, transforms, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Field )]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true, Inherited = true )]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent( Type requiredComponent ) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		internal bool destroyed;
		[SerializeField] private string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		// A destroyed object compares equal to null.
		public static bool operator ==( Object x, Object y )
		{
			bool xn = x is null || x.destroyed;
			bool yn = y is null || y.destroyed;
			if ( xn || yn ) return xn && yn;
			return ReferenceEquals( x, y );
		}
		public static bool operator !=( Object x, Object y ) { return !( x == y ); }
		public override bool Equals( object o ) { return o is Object ob ? this == ob : ( o == null && destroyed ); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives only the name, unlike Unity, which appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>( T original ) where T : Object
		{
			return Engine.Instantiate( original, null );
		}

		public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation ) where T : Object
		{
			return Engine.Instantiate( original, t => { t.position = position; t.rotation = rotation; } );
		}

		public static void Destroy( Object obj ) { Engine.Destroy( obj ); }

		/// <summary>
		/// Marks the root of the target's hierarchy as kept, unlike Unity, which keeps only a root
		/// object or a component on one and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad( Object target )
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			Transform t = go.transform;
			while ( t.parent != null ) t = t.parent;
			t.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true;
		internal bool asset;	// a prefab template: never woken, never found
		internal bool keep;	// DontDestroyOnLoad
		internal long order;

		public GameObject( string name ) : this( name, true ) { }

		internal GameObject( string name, bool withTransform )
		{
			this.name = name;
			Engine.Register( this );
			if ( withTransform ) Attach( new Transform() );
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); } }

		public void SetActive( bool value )
		{
			if ( self == value ) return;
			bool was = activeInHierarchy;
			self = value;
			bool now = activeInHierarchy;
			if ( !was && now ) Engine.Activate( this );
			else if ( was && !now ) Engine.Deactivate( this );
		}

		// Active scene objects only.
		public static GameObject Find( string name )
		{
			// Compares the whole name, so a name with slashes is not followed as a hierarchy path,
			// unlike Unity.
			foreach ( GameObject go in Engine.Objects() ) {
				if ( go.name == name && go.activeInHierarchy ) return go;
			}
			return null;
		}

		internal void Attach( Component c )
		{
			c.go = this;
			if ( c is Transform t ) {
				// a RectTransform replaces the plain Transform, keeping its place
				Transform old = transform;
				if ( old != null ) {
					t.CopyPlace( old );
					components[ components.IndexOf( old ) ] = t;
					old.destroyed = true;
				}
				else components.Add( t );
				transform = t;
				return;
			}
			components.Add( c );
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent( typeof( T ) ); }

		public Component AddComponent( Type type )
		{
			foreach ( RequireComponent r in type.GetCustomAttributes( typeof( RequireComponent ), true ) ) {
				if ( GetComponent( r.m_Type0 ) == null ) AddComponent( r.m_Type0 );
			}
			if ( type == typeof( Transform ) ) return transform;
			if ( type == typeof( RectTransform ) && transform is RectTransform ) return transform;
			Component c = (Component)Activator.CreateInstance( type, true );
			Attach( c );
			Engine.Added( c );
			return c;
		}

		public Component GetComponent( Type type )
		{
			foreach ( Component c in components ) {
				if ( !c.destroyed && type.IsInstanceOfType( c ) ) return c;
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent( typeof( T ) ); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach ( Component c in components ) {
				if ( !c.destroyed && c is T t ) list.Add( t );
			}
			return list.ToArray();
		}

		// Self first, then children depth-first; active objects only.
		public T GetComponentInChildren<T>()
		{
			if ( !activeInHierarchy ) return default( T );
			T found = GetComponent<T>();
			if ( found != null ) return found;
			foreach ( Transform child in transform.kids ) {
				found = child.gameObject.GetComponentInChildren<T>();
				if ( found != null ) return found;
			}
			return default( T );
		}

		public void SendMessage( string methodName ) { Engine.Send( this, methodName, null ); }
		public void SendMessage( string methodName, object value ) { Engine.Send( this, methodName, value ); }
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set { if ( m_Enabled == value ) return; m_Enabled = value; EnabledChanged(); }
		}

		internal virtual void EnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnabled;
		internal bool started;

		public Coroutine StartCoroutine( IEnumerator routine ) { return Engine.StartCoroutine( this, routine ); }

		public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }

		// IEnumerator methods of the class or its bases, private too, with 0 or 1 argument.
		public Coroutine StartCoroutine( string methodName, object value )
		{
			var m = Engine.Method( GetType(), methodName, 1 );
			if ( m != null && typeof( IEnumerator ).IsAssignableFrom( m.ReturnType ) ) {
				return StartCoroutine( (IEnumerator)m.Invoke( this, m.GetParameters().Length == 0 ? null : new object[] { value } ) );
			}
			Debug.LogError( "Coroutine '" + methodName + "' couldn't be started!" );
			return null;
		}

		public static void print( object message ) { Debug.Log( message ); }
	}

	public class Transform : Component
	{
		internal Transform p;
		internal readonly List<Transform> kids = new List<Transform>();
		[SerializeField] private Vector3 m_LocalPosition;
		[SerializeField] private Vector3 m_LocalEuler;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;

		internal void CopyPlace( Transform old )
		{
			p = old.p;
			if ( p != null ) p.kids[ p.kids.IndexOf( old ) ] = this;
			kids.AddRange( old.kids );
			foreach ( Transform k in kids ) k.p = this;
			m_LocalPosition = old.m_LocalPosition;
			m_LocalEuler = old.m_LocalEuler;
			m_LocalScale = old.m_LocalScale;
		}

		public Transform parent { get { return p; } set { SetParent( value ); } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild( int index ) { return kids[ index ]; }

		// Plain values: the world position is the sum of the local positions up the parents.
		public Vector3 position {
			// Parent rotation and scale are ignored, unlike Unity, where they turn and scale the
			// local offset.
			get { return p == null ? m_LocalPosition : p.position + m_LocalPosition; }
			set { m_LocalPosition = p == null ? value : value - p.position; }
		}
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 eulerAngles {
			// Euler angles add component by component, unlike Unity, which composes rotations.
			get { return p == null ? m_LocalEuler : p.eulerAngles + m_LocalEuler; }
			set { m_LocalEuler = p == null ? value : value - p.eulerAngles; }
		}
		public Quaternion rotation { get { return new Quaternion { eulerAngles = eulerAngles }; } set { eulerAngles = value.eulerAngles; } }

		/// <summary>
		/// Adds to the local angles, which matches Unity's rotation only for a turn about one axis.
		/// </summary>
		public void Rotate( float xAngle, float yAngle, float zAngle ) { m_LocalEuler = m_LocalEuler + new Vector3( xAngle, yAngle, zAngle ); }

		public void SetParent( Transform parent ) { SetParent( parent, true ); }

		public void SetParent( Transform parent, bool worldPositionStays )
		{
			if ( parent == p ) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Vector3 rot = eulerAngles;
			if ( p != null ) p.kids.Remove( this );
			p = parent;
			if ( p != null ) p.kids.Add( this );
			if ( worldPositionStays ) {
				position = pos;
				eulerAngles = rot;
			}
			bool now = gameObject.activeInHierarchy;
			if ( !was && now ) Engine.Activate( gameObject );
			else if ( was && !now ) Engine.Deactivate( gameObject );
		}

		// Direct children by name, inactive too.
		public Transform Find( string n )
		{
			// Only a direct child's name matches, unlike Unity, which also follows a
			// slash-separated path.
			foreach ( Transform k in kids ) {
				if ( k.gameObject.name == n ) return k;
			}
			return null;
		}
	}

	// Plain values, no layout: rect is sizeDelta around the pivot.
	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_AnchoredPosition;
		[SerializeField] private Vector2 m_SizeDelta = new Vector2( 100, 100 );
		[SerializeField] private Vector2 m_OffsetMin;
		[SerializeField] private Vector2 m_OffsetMax;
		[SerializeField] private Vector2 m_Pivot = new Vector2( 0.5f, 0.5f );

		public Vector2 anchoredPosition {
			get { return m_AnchoredPosition; }
			set {
				if ( m_AnchoredPosition == value ) return;
				m_AnchoredPosition = value;
				// a ScrollRect above whose content this is hears of the move
				for ( Transform t = p; t != null; t = t.p ) {
					foreach ( UI.ScrollRect s in t.gameObject.GetComponents<UI.ScrollRect>() ) {
						if ( s.content == this ) s.ContentMoved();
					}
				}
			}
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 offsetMin { get { return m_OffsetMin; } set { m_OffsetMin = value; } }
		public Vector2 offsetMax { get { return m_OffsetMax; } set { m_OffsetMax = value; } }
		public Rect rect { get { return new Rect( -m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y ); } }

		// [0] bottom-left, [1] top-left, [2] top-right, [3] bottom-right, relative to the pivot.
		public void GetLocalCorners( Vector3[] fourCornersArray )
		{
			Rect r = rect;
			fourCornersArray[ 0 ] = new Vector3( r.xMin, r.yMin );
			fourCornersArray[ 1 ] = new Vector3( r.xMin, r.yMax );
			fourCornersArray[ 2 ] = new Vector3( r.xMax, r.yMax );
			fourCornersArray[ 3 ] = new Vector3( r.xMax, r.yMin );
		}
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}

	// A running coroutine: its iterator, stepped once a frame (null or WaitForSeconds yields).
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double until;
		internal long frame;
		internal bool done;
	}
}
