// Stand-in for the Unity engine: the player itself (scenes, prefabs, the frame loop, messages, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	// Stand-in for the Unity player: the host registers scenes and prefabs and drives the frames.
	public static class Engine
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>( StringComparer.OrdinalIgnoreCase );
		private static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		private static List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> doomed = new List<Object>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static long counter;
		private static int building;	// inside a scene builder: Awake waits for the build to return
		private static int templating;	// inside a prefab builder: objects made are templates
		private static string pending;
		internal static long frame;
		/// <summary>
		/// Time is the frame count times Time.deltaTime, not the real elapsed time that Unity's
		/// Time.time follows.
		/// </summary>
		internal static double time { get { return frame * (double)Time.deltaTime; } }

		// Owners of the coroutines running now: a host may leave out endless ones, such as a badge's bounce.
		public static List<MonoBehaviour> CoroutineOwners() { return coroutines.ConvertAll( co => co.owner ); }

		public static bool Quitting { get; internal set; }

		public static void AddScene( string name, Action build ) { scenes[ name ] = build; }

		public static void AddPrefab( string path, Func<GameObject> build ) { prefabs[ path ] = build; templates.Remove( path ); }

		public static void LoadScene( string name ) { pending = name; }

		// Active-in-hierarchy scene components of that type (or derived), in creation order.
		public static List<Component> Active( Type type )
		{
			var list = new List<Component>();
			foreach ( GameObject go in Objects() ) {
				if ( !go.activeInHierarchy ) continue;
				foreach ( Component c in go.components ) {
					if ( !c.destroyed && type.IsInstanceOfType( c ) ) list.Add( c );
				}
			}
			return list;
		}

		public static void Frame()
		{
			if ( pending != null ) Switch();
			foreach ( MonoBehaviour mb in Behaviours() ) {
				if ( mb.awoken && !mb.started && Live( mb ) ) {
					mb.started = true;
					Call( mb, "Start" );
				}
			}
			// FixedUpdate runs exactly once per frame here, before Update, unlike Unity, which
			// runs it on its own fixed timestep, zero or more times per frame.
			Tick( "FixedUpdate" );
			Tick( "Update" );
			foreach ( Coroutine co in coroutines.ToArray() ) {
				if ( !co.done && co.frame < frame ) Step( co );
			}
			Tick( "LateUpdate" );
			while ( doomed.Count > 0 ) {
				Object o = doomed[ 0 ];
				doomed.RemoveAt( 0 );
				Kill( o );
			}
			frame++;
		}

		// A per-frame message to every started, live behaviour.
		private static void Tick( string name )
		{
			foreach ( MonoBehaviour mb in Behaviours() ) {
				if ( mb.started && Live( mb ) ) Call( mb, name );
			}
		}

		// Tests: every scene object goes; registrations and the built prefabs stay, as assets outlive scenes.
		public static void Reset()
		{
			foreach ( GameObject go in objects.ToArray() ) Kill( go );
			objects = new List<GameObject>();
			coroutines.Clear();
			doomed.Clear();
			pending = null;
			frame = 0;
			Quitting = false;
			Debug.unityLogger.logEnabled = true;
			PlayerPrefs.Forget();
			Input.Forget();
		}

		internal static GameObject Template( string path )
		{
			if ( templates.TryGetValue( path, out GameObject t ) ) return t;
			if ( !prefabs.TryGetValue( path, out Func<GameObject> build ) ) return null;
			templating++;
			try { t = build(); }
			finally { templating--; }
			templates[ path ] = t;
			return t;
		}

		internal static void Register( GameObject go )
		{
			go.order = counter++;
			if ( templating > 0 ) go.asset = true;
			else objects.Add( go );
		}

		internal static List<GameObject> Objects()
		{
			objects.RemoveAll( go => go.destroyed );
			return new List<GameObject>( objects );
		}

		private static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach ( GameObject go in Objects() ) {
				foreach ( Component c in go.components ) {
					if ( c is MonoBehaviour mb ) list.Add( mb );
				}
			}
			return list;
		}

		private static bool Live( MonoBehaviour mb ) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

		internal static bool Wakeable( GameObject go ) { return !go.asset && building == 0 && go.activeInHierarchy; }

		private static void Switch()
		{
			string name = pending;
			pending = null;
			foreach ( GameObject go in Objects() ) {
				Transform root = go.transform;
				while ( root.parent != null ) root = root.parent;
				if ( !root.gameObject.keep && !go.destroyed ) Kill( root.gameObject );
			}
			if ( !scenes.TryGetValue( name, out Action build ) ) {
				Debug.LogError( "Scene '" + name + "' couldn't be loaded" );
				return;
			}
			long first = counter;
			building++;
			try { build(); }
			finally { building--; }
			// Awake (then OnEnable) in creation order, then the new screen
			foreach ( GameObject go in Objects() ) {
				if ( go.order >= first && Wakeable( go ) ) Wake( go );
			}
			foreach ( GameObject go in Objects() ) {
				if ( go.order >= first && go.activeInHierarchy ) Show( go );
			}
		}

		// AddComponent at run time wakes the new component at once.
		internal static void Added( Component c )
		{
			if ( c is MonoBehaviour mb && Wakeable( c.go ) ) WakeOne( mb );
		}

		// An object became active in hierarchy: wake what is under it, show its texts.
		internal static void Activate( GameObject root )
		{
			if ( !Wakeable( root ) ) return;
			Walk( root, false, Wake );
			Walk( root, false, Show );
		}

		internal static void Deactivate( GameObject root )
		{
			// Coroutines stop and OnEnable can fire again on the next activation, but no OnDisable
			// message is sent, unlike Unity, which calls OnDisable on each enabled behaviour that
			// goes inactive.
			Walk( root, true, go => {
				foreach ( Component c in go.components ) {
					if ( c is MonoBehaviour mb ) {
						mb.onEnabled = false;
						Stop( mb );
					}
				}
			} );
		}

		// Pre-order over the active part of the tree (the root itself may have just gone inactive).
		private static void Walk( GameObject go, bool root, Action<GameObject> act )
		{
			if ( ( !root && !go.self ) || go.destroyed ) return;
			act( go );
			foreach ( Transform k in go.transform.kids.ToArray() ) Walk( k.gameObject, false, act );
		}

		private static void Wake( GameObject go )
		{
			foreach ( Component c in go.components.ToArray() ) {
				if ( c is MonoBehaviour mb ) WakeOne( mb );
			}
		}

		private static void WakeOne( MonoBehaviour mb )
		{
			if ( mb.destroyed || !mb.go.activeInHierarchy ) return;
			if ( !mb.awoken ) {
				mb.awoken = true;
				Call( mb, "Awake" );
			}
			if ( !mb.onEnabled && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy ) {
				mb.onEnabled = true;
				Call( mb, "OnEnable" );
			}
		}

		private static void Show( GameObject go )
		{
			foreach ( Component c in go.components ) {
				if ( c is UI.Text t && !string.IsNullOrEmpty( t.text ) ) Print( t );
			}
		}

		// The screen: one line per shown text.
		internal static void Print( UI.Text t )
		{
			if ( t.destroyed || !t.enabled || !Wakeable( t.go ) ) return;
			string path = t.go.name;
			for ( Transform p = t.transform.parent; p != null; p = p.parent ) path = p.gameObject.name + "/" + path;
			Console.WriteLine( path + ": " + t.text.Replace( "\r", "" ).Replace( "\n", "\\n" ) );
		}

		internal static void Destroy( Object obj )
		{
			if ( !( obj is null ) && !doomed.Contains( obj ) ) doomed.Add( obj );
		}

		private static void Kill( Object o )
		{
			// Only coroutines are stopped and flags set; no OnDisable or OnDestroy message is
			// sent, unlike Unity, which calls them on destroyed behaviours that were awoken.
			if ( o.destroyed ) return;
			if ( o is GameObject go ) {
				foreach ( Transform k in go.transform.kids.ToArray() ) Kill( k.gameObject );
				foreach ( Component c in go.components ) {
					if ( c is MonoBehaviour mb ) Stop( mb );
					c.destroyed = true;
				}
				Transform p = go.transform.parent;
				if ( p != null ) p.kids.Remove( go.transform );
				go.destroyed = true;
			}
			else if ( o is Component c ) {
				if ( c is MonoBehaviour mb ) Stop( mb );
				c.go.components.Remove( c );
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		// ---- messages ----

		// The first method of that name on the class or its bases, private too, with at most max parameters.
		internal static MethodInfo Method( Type type, string name, int max )
		{
			for ( Type t = type; t != null; t = t.BaseType ) {
				foreach ( var m in t.GetMethods( Declared ) ) {
					if ( m.Name == name && m.GetParameters().Length <= max ) return m;
				}
			}
			return null;
		}

		private static MethodInfo Message( Type type, string name )
		{
			if ( !messages.TryGetValue( ( type, name ), out MethodInfo found ) ) messages[ ( type, name ) ] = found = Method( type, name, 0 );
			return found;
		}

		// Engine messages: an exception is logged and the frame goes on.
		private static void Call( MonoBehaviour mb, string name )
		{
			MethodInfo m = Message( mb.GetType(), name );
			if ( m == null ) return;
			try { m.Invoke( mb, null ); }
			catch ( TargetInvocationException e ) { Fault( mb.GetType().Name + "." + name, e.InnerException ); }
		}

		private static void Fault( string where, Exception e )
		{
			Console.Error.WriteLine( "Exception in " + where + ": " + e );
		}

		// SendMessage: every MonoBehaviour on the object, private methods and bases too, 0 or 1 argument.
		internal static void Send( GameObject go, string name, object value )
		{
			// A method name that no component has does nothing, unlike Unity's SendMessage with
			// its default RequireReceiver option, which logs an error.
			foreach ( Component c in go.components.ToArray() ) {
				if ( !( c is MonoBehaviour ) || c.destroyed ) continue;
				MethodInfo m = Method( c.GetType(), name, 1 );
				if ( m == null ) continue;
				object[] args = null;
				ParameterInfo[] ps = m.GetParameters();
				if ( ps.Length == 1 ) {
					object v = value;
					Type pt = ps[ 0 ].ParameterType;
					if ( v != null && !pt.IsInstanceOfType( v ) && v is IConvertible ) v = Convert.ChangeType( v, pt );
					if ( v == null && pt.IsValueType ) v = Activator.CreateInstance( pt );
					args = new object[] { v };
				}
				try { m.Invoke( c, args ); }
				catch ( TargetInvocationException e ) { ExceptionDispatchInfo.Capture( e.InnerException ).Throw(); }
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine )
		{
			if ( routine == null ) return null;
			if ( owner.go.asset || !owner.go.activeInHierarchy ) {
				Debug.LogError( "Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!" );
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, frame = frame };
			coroutines.Add( co );
			Step( co );
			return co;
		}

		private static void Stop( MonoBehaviour mb )
		{
			foreach ( Coroutine co in coroutines.ToArray() ) {
				if ( co.owner == (object)mb ) End( co );
			}
		}

		private static void End( Coroutine co )
		{
			co.done = true;
			coroutines.Remove( co );
		}

		// Runs the coroutine up to its next wait.
		private static void Step( Coroutine co )
		{
			co.frame = frame;
			if ( co.until > time ) return;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch ( Exception e ) {
				Fault( co.owner.GetType().Name + " coroutine", e );
				End( co );
				return;
			}
			// Only WaitForSeconds delays the routine; any other yielded value, a nested coroutine
			// or IEnumerator included, resumes it on the next frame, unlike Unity, which waits for
			// a nested routine to finish.
			if ( !more ) End( co );
			else if ( co.routine.Current is WaitForSeconds w ) co.until = time + w.seconds - 1e-6;
		}

		// ---- Instantiate ----

		internal static T Instantiate<T>( T original, Action<Transform> place ) where T : Object
		{
			GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
			if ( src == null ) throw new ArgumentException( "Instantiate: not a GameObject or Component" );
			var map = new Dictionary<Object, Object>( ReferenceEqualityComparer.Instance );
			GameObject dst = CloneTree( src, map );
			dst.name = src.name + "(Clone)";
			foreach ( var pair in map ) {
				if ( pair.Key is Component from ) CopyFields( from, pair.Value, map );
			}
			dst.transform.position = src.transform.position;
			dst.transform.eulerAngles = src.transform.eulerAngles;
			if ( place != null ) place( dst.transform );
			Activate( dst );
			return (T)map[ original ];
		}

		private static GameObject CloneTree( GameObject src, Dictionary<Object, Object> map )
		{
			GameObject dst = new GameObject( src.name, false );
			dst.self = src.self;
			map[ src ] = dst;
			foreach ( Component c in src.components ) {
				Component n = (Component)Activator.CreateInstance( c.GetType(), true );
				dst.Attach( n );
				map[ c ] = n;
			}
			foreach ( Transform k in src.transform.kids ) {
				Transform nk = CloneTree( k.gameObject, map ).transform;
				nk.p = dst.transform;
				dst.transform.kids.Add( nk );
			}
			return dst;
		}

		private static readonly object Skip = new object();

		// Serialized fields only (public or [SerializeField], not [NonSerialized]), as a saved scene would hold them.
		private static void CopyFields( object from, object to, Dictionary<Object, Object> map )
		{
			for ( Type t = from.GetType(); t != null && t != typeof( object ); t = t.BaseType ) {
				foreach ( FieldInfo f in t.GetFields( Declared ) ) {
					if ( f.IsInitOnly || f.IsDefined( typeof( NonSerializedAttribute ), false ) || !( f.IsPublic || f.IsDefined( typeof( SerializeField ), false ) ) ) continue;
					object v = CopyValue( f.GetValue( from ), map );
					if ( v != Skip ) f.SetValue( to, v );
				}
			}
		}

		private static object CopyValue( object v, Dictionary<Object, Object> map )
		{
			if ( v == null ) return null;
			if ( v is Object o ) return map.TryGetValue( o, out Object m ) ? m : o;
			Type type = v.GetType();
			if ( type.IsValueType || v is string ) return v;
			// Delegates, and the compiler-made objects holding a lambda's captured variables, are
			// cloned with their targets re-pointed into the copy, unlike Unity, which does not
			// serialize delegate fields, so a Unity clone keeps the value its constructor gave.
			if ( v is Delegate d ) {
				Delegate r = null;
				foreach ( Delegate one in d.GetInvocationList() ) {
					object t = CopyValue( one.Target, map );
					r = Delegate.Combine( r, t == one.Target || t == Skip ? one : Delegate.CreateDelegate( d.GetType(), t, one.Method ) );
				}
				return r;
			}
			if ( v is Array a ) {
				Array n = Array.CreateInstance( type.GetElementType(), a.Length );
				for ( int i = 0; i < a.Length; i++ ) n.SetValue( CopyValue( a.GetValue( i ), map ), i );
				return n;
			}
			if ( type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) ) {
				IList n = (IList)Activator.CreateInstance( type );
				foreach ( object e in (IList)v ) n.Add( CopyValue( e, map ) );
				return n;
			}
			// A lambda's captured variables are copied too, so the objects it captured are re-pointed.
			if ( type.IsDefined( typeof( SerializableAttribute ), false ) || type.IsDefined( typeof( CompilerGeneratedAttribute ), false ) ) {
				object n = Activator.CreateInstance( type, true );
				CopyFields( v, n, map );
				return n;
			}
			return Skip;
		}
	}
}
