using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fixed pool of tokens made from the prefab Prefabs/&lt;prefabName&gt;; an inactive token is free.
/// </summary>
public class TokenMgr<T> where T : Token
{
	private List<T> _pool = new List<T>();

	public TokenMgr( string prefabName, int size )
	{
		GameObject prefab = Resources.Load( "Prefabs/" + prefabName ) as GameObject;
		for ( int i = 0; i < size; i++ ) {
			GameObject obj = Object.Instantiate( prefab );
			obj.SetActive( false );
			_pool.Add( obj.GetComponent<T>() );
		}
	}

	// Returns a free token placed at (x, y), moving at speed toward direction (degrees), or null when all are in use.
	public T Add( float x, float y, float direction, float speed )
	{
		foreach ( T t in _pool ) {
			if ( t.gameObject.activeSelf ) continue;
			t.X = x;
			t.Y = y;
			Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
			if ( rb != null ) {
				rb.velocity = new Vector2( Util.CosEx( direction ) * speed, Util.SinEx( direction ) * speed );
			}
			t.gameObject.SetActive( true );
			return t;
		}
		return null;
	}
}
