/*
 * Spawns effect tokens from static pools and fades them out. AddAtk and AddFire draw from
 * parentAtk and parentFire, which yield null until they are set. Anim scales its timing through
 * Save.GetWeightBtlFloat and has iTween call Vanish once the fade ends.
 */
using UnityEngine;

public class Effect : Token
{
	public static Effect Add(TokenMgr<Effect> parent, float x, float y)
	{
		if (parent == null)
		{
			return null;
		}
		Effect effect = parent.Add(x, y, 0f, 0f);
		// The pool can return null, so Init runs only on a token it actually made.
		if (effect != null)
		{
			effect.Init();
		}
		return effect;
	}

	public static Effect AddAtk(float x, float y)
	{
		return Add(parentAtk, x, y);
	}

	public static Effect AddFire(float x, float y)
	{
		return Add(parentFire, x, y);
	}

	public void Init()
	{
	}

	public void Anim(float delay, float time)
	{
		delay = Save.GetWeightBtlFloat(delay);
		time = Save.GetWeightBtlFloat(time);
		iTween.FadeTo(gameObject, iTween.Hash("delay", delay, "time", time, "oncomplete", "Vanish"));
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public static TokenMgr<Effect> parentFire;

	public static TokenMgr<Effect> parentBaku;

	public static TokenMgr<Effect> parentAtk = null;
}
