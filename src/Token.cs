using UnityEngine;

/// <summary>
/// Base of the game's moving objects: position and scale on the transform, colour and sprite on
/// the SpriteRenderer, gravity on the Rigidbody2D (each looked up when used, as UI tokens have none).
/// </summary>
public class Token : MonoBehaviour
{
	public float X
	{
		get { return transform.position.x; }
		set { Vector3 pos = transform.position; pos.x = value; transform.position = pos; }
	}

	public float Y
	{
		get { return transform.position.y; }
		set { Vector3 pos = transform.position; pos.y = value; transform.position = pos; }
	}

	public float ScaleX
	{
		get { return transform.localScale.x; }
		set { Vector3 scale = transform.localScale; scale.x = value; transform.localScale = scale; }
	}

	public float ScaleY
	{
		get { return transform.localScale.y; }
		set { Vector3 scale = transform.localScale; scale.y = value; transform.localScale = scale; }
	}

	public float Alpha
	{
		get { return GetComponent<SpriteRenderer>().color.a; }
		set { SpriteRenderer sr = GetComponent<SpriteRenderer>(); Color col = sr.color; col.a = value; sr.color = col; }
	}

	// Alpha is kept, so a tint does not undo a dimmed token.
	public void SetColor( float r, float g, float b )
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.color = new Color( r, g, b, sr.color.a );
	}

	public void SetSprite( Sprite sprite )
	{
		GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public float GravityScale
	{
		get { return GetComponent<Rigidbody2D>().gravityScale; }
		set { GetComponent<Rigidbody2D>().gravityScale = value; }
	}

	// Deactivates the token, which frees it for reuse by its TokenMgr.
	public void Vanish()
	{
		gameObject.SetActive( false );
	}

	public void DestroyObj()
	{
		Destroy( gameObject );
	}
}
