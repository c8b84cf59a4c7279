// Stand-in for the Unity engine: services (Debug, Time, Input, Application, PlayerPrefs, Resources, GUI) and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	// To stderr.
	public static class Debug
	{
		private class Logger : ILogger { public bool logEnabled { get; set; } = true; }

		public static ILogger unityLogger { get; } = new Logger();

		public static void Log( object message ) { Write( "", message ); }
		public static void LogError( object message ) { Write( "Error: ", message ); }

		private static void Write( string kind, object message )
		{
			if ( unityLogger.logEnabled ) Console.Error.WriteLine( kind + message );
		}
	}

	// Simulated clock: each Engine.Frame() is 1/30 s.
	public static class Time
	{
		public static float deltaTime { get { return 1f / 30; } }
		public static float time { get { return (float)Engine.time; } }
	}

	public enum KeyCode { Escape = 27 }

	// The host's touches: a press, or a key, is down in the frame it lands in.
	public static class Input
	{
		private static long pressFrame = -1, keyFrame = -1;
		private static KeyCode key;

		public static void Press() { pressFrame = Engine.frame; }
		public static void PressKey( KeyCode k ) { key = k; keyFrame = Engine.frame; }
		internal static void Forget() { pressFrame = keyFrame = -1; }

		/// <summary>
		/// Always zero, unlike Unity, which reports the pointer's pixel position.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyDown( KeyCode k ) { return keyFrame == Engine.frame && key == k; }
		/// <summary>
		/// Any button but 0 is never down here.
		/// </summary>
		public static bool GetMouseButtonDown( int button ) { return button == 0 && pressFrame == Engine.frame; }
		/// <summary>
		/// Always 0 for any name, unlike Unity, which reads the axis and throws for one not set up.
		/// </summary>
		public static float GetAxisRaw( string axisName ) { return 0; }
	}

	public enum RuntimePlatform { IPhonePlayer, Android }

	public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional }

	public static class Application
	{
		// The phone the game is made for.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		// From LANGUAGE or LANG: "ja..." is Japanese, anything else English.
		public static SystemLanguage systemLanguage {
			get {
				string lang = Environment.GetEnvironmentVariable( "LANGUAGE" );
				if ( string.IsNullOrEmpty( lang ) ) lang = Environment.GetEnvironmentVariable( "LANG" );
				return lang != null && lang.StartsWith( "ja", StringComparison.OrdinalIgnoreCase ) ? SystemLanguage.Japanese : SystemLanguage.English;
			}
		}

		// GAME_DATA, else ./userdata; created when missing.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable( "GAME_DATA" );
				if ( string.IsNullOrEmpty( path ) ) path = Path.Combine( Directory.GetCurrentDirectory(), "userdata" );
				Directory.CreateDirectory( path );
				return path;
			}
		}

		/// <summary>
		/// Only stored: it starts at 30 rather than Unity's -1, and the clock stays at 1/30 s a
		/// frame whatever it holds.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;

		public static void LoadLevel( string name ) { Engine.LoadScene( name ); }
		/// <summary>
		/// Prints the link instead of opening it.
		/// </summary>
		public static void OpenURL( string url ) { Console.WriteLine( "OpenURL: " + url ); }
		/// <summary>
		/// Only raises a flag rather than closing the program.
		/// </summary>
		public static void Quit() { Engine.Quitting = true; }
	}

	// Kept in persistentDataPath/prefs.txt, one "type<TAB>key<TAB>value" line each, rewritten on every change.
	public static class PlayerPrefs
	{
		private static Dictionary<string, KeyValuePair<char, string>> prefs;
		private static string file;

		private static Dictionary<string, KeyValuePair<char, string>> Prefs()
		{
			string path = Path.Combine( Application.persistentDataPath, "prefs.txt" );
			if ( prefs != null && path == file ) return prefs;
			file = path;
			prefs = new Dictionary<string, KeyValuePair<char, string>>();
			if ( File.Exists( path ) ) {
				foreach ( string line in File.ReadAllLines( path, Encoding.UTF8 ) ) {
					string[] f = line.Split( '\t' );
					if ( f.Length == 3 && f[ 0 ].Length == 1 ) prefs[ Unescape( f[ 1 ] ) ] = new KeyValuePair<char, string>( f[ 0 ][ 0 ], Unescape( f[ 2 ] ) );
				}
			}
			return prefs;
		}

		internal static void Forget() { prefs = null; }

		private static string Escape( string s ) { return s.Replace( "\\", "\\\\" ).Replace( "\t", "\\t" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" ); }

		private static string Unescape( string s )
		{
			var sb = new StringBuilder();
			for ( int i = 0; i < s.Length; i++ ) {
				char c = s[ i ];
				if ( c == '\\' && i + 1 < s.Length ) {
					c = s[ ++i ];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append( c );
			}
			return sb.ToString();
		}

		private static string Get( string key, char type )
		{
			return Prefs().TryGetValue( key, out var v ) && v.Key == type ? v.Value : null;
		}

		private static void Set( string key, char type, string value )
		{
			Prefs()[ key ] = new KeyValuePair<char, string>( type, value );
			Save();
		}

		public static bool HasKey( string key ) { return Prefs().ContainsKey( key ); }
		public static int GetInt( string key ) { return GetInt( key, 0 ); }
		public static int GetInt( string key, int defaultValue ) { string v = Get( key, 'i' ); return v == null ? defaultValue : int.Parse( v, CultureInfo.InvariantCulture ); }
		public static float GetFloat( string key, float defaultValue ) { string v = Get( key, 'f' ); return v == null ? defaultValue : float.Parse( v, CultureInfo.InvariantCulture ); }
		public static string GetString( string key ) { return GetString( key, "" ); }
		public static string GetString( string key, string defaultValue ) { return Get( key, 's' ) ?? defaultValue; }
		public static void SetInt( string key, int value ) { Set( key, 'i', value.ToString( CultureInfo.InvariantCulture ) ); }
		public static void SetFloat( string key, float value ) { Set( key, 'f', value.ToString( "R", CultureInfo.InvariantCulture ) ); }
		public static void SetString( string key, string value ) { Set( key, 's', value ?? "" ); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach ( var p in Prefs() ) sb.Append( p.Value.Key ).Append( '\t' ).Append( Escape( p.Key ) ).Append( '\t' ).Append( Escape( p.Value.Value ) ).Append( '\n' );
			File.WriteAllText( file, sb.ToString(), new UTF8Encoding( false ) );
		}
	}

	// Files under Resources/ next to the assembly; prefabs from Engine.AddPrefab; blank sprites and clips.
	public static class Resources
	{
		private static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

		public static Object Load( string path ) { return Load( path, typeof( Object ) ); }

		public static T Load<T>( string path ) where T : Object { return Load( path, typeof( T ) ) as T; }

		public static Object Load( string path, Type systemTypeInstance )
		{
			Type type = systemTypeInstance;
			if ( type == typeof( Sprite ) ) return Blank( path, type, () => new Sprite( path ) );
			if ( type == typeof( AudioClip ) ) return Blank( path, type, () => new AudioClip( path ) );
			if ( type.IsAssignableFrom( typeof( GameObject ) ) ) {
				GameObject t = Engine.Template( path );
				if ( t != null || type == typeof( GameObject ) ) return t;
			}
			if ( type.IsAssignableFrom( typeof( TextAsset ) ) ) {
				string file = FindFile( path );
				if ( file != null ) return new TextAsset( File.ReadAllText( file, Encoding.UTF8 ) ) { name = Path.GetFileName( path ) };
			}
			return null;
		}

		/// <summary>
		/// Gives at most the one asset at path, unlike Unity, which loads every asset in a folder.
		/// </summary>
		public static T[] LoadAll<T>( string path ) where T : Object
		{
			T one = Load<T>( path );
			return one == null ? new T[ 0 ] : new T[] { one };
		}

		private static Object Blank( string path, Type type, Func<Object> make )
		{
			string key = type.Name + ":" + path;
			if ( !blanks.TryGetValue( key, out Object o ) ) blanks[ key ] = o = make();
			return o;
		}

		// path without extension; any single extension matches, case-insensitively.
		private static string FindFile( string path )
		{
			string full = Path.Combine( AppContext.BaseDirectory, "Resources", path );
			string dir = Path.GetDirectoryName( full );
			string name = Path.GetFileName( full );
			if ( !Directory.Exists( dir ) ) return null;
			var files = new List<string>( Directory.GetFiles( dir ) );
			files.Sort( StringComparer.Ordinal );
			foreach ( string f in files ) {
				if ( string.Equals( Path.GetFileNameWithoutExtension( f ), name, StringComparison.OrdinalIgnoreCase ) && !f.EndsWith( ".meta" ) ) return f;
			}
			return null;
		}
	}

	/// <summary>
	/// No members, unlike Unity's nine alignments.
	/// </summary>
	public enum TextAnchor { }

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	// No immediate-mode GUI is drawn.
	public static class GUI
	{
		public static void Label( Rect position, string text, GUIStyle style ) { }
		/// <summary>
		/// Never reports a click.
		/// </summary>
		public static bool Button( Rect position, string text, GUIStyle style ) { return false; }
	}
}
