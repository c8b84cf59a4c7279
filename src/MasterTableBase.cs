using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One row of a master table; its properties are set from the CSV cells through their setters.
/// </summary>
public class MasterBase
{
	// props[i] is the writable property named by header column i, or null when there is none.
	public void Load( PropertyInfo[] props, string[] cells )
	{
		for ( int i = 0; i < props.Length && i < cells.Length; i++ ) {
			PropertyInfo prop = props[i];
			if ( prop == null ) continue;
			Type type = prop.PropertyType;
			// Strings are set even when empty (their setters parse them); other empty cells keep the default.
			if ( type == typeof( string ) || cells[i].Length > 0 ) {
				prop.SetValue( this, Convert.ChangeType( cells[i], type, CultureInfo.InvariantCulture ), null );
			}
		}
	}
}

/// <summary>
/// A master table read from a CSV TextAsset: line 0 names the properties, each further line is one T.
/// </summary>
public class MasterTableBase<T> where T : MasterBase, new()
{
	private List<T> _all = new List<T>();
	public List<T> All
	{
		get { return _all; }
	}

	protected void Load( string path )
	{
		string text = ( (TextAsset)Resources.Load( path, typeof( TextAsset ) ) ).text;
		string[] lines = text.Split( '\n' );
		PropertyInfo[] props = null;
		for ( int i = 0; i < lines.Length; i++ ) {
			string line = lines[i].TrimEnd( '\r' );
			if ( line.Length == 0 ) continue;
			string[] cells = line.Split( ',' );
			if ( props == null ) {
				// Header: a column naming no writable property is skipped.
				props = new PropertyInfo[cells.Length];
				for ( int j = 0; j < cells.Length; j++ ) {
					PropertyInfo prop = typeof( T ).GetProperty( cells[j], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
					if ( prop != null && prop.GetSetMethod( true ) != null ) {
						props[j] = prop;
					}
				}
				continue;
			}
			T row = new T();
			row.Load( props, cells );
			_all.Add( row );
		}
	}
}
