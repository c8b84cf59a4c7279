/*
 * Base UI view with an overridable Title, empty by default, and a RectTransform that is looked up
 * once and then cached.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ViewController : MonoBehaviour
{
	public virtual string Title
        {
		get
                {
			return string.Empty;
		}
		set { }
	}

        // href UI経由は毎回生成コストがかかるので、うまいことラップする
	private RectTransform cachedRectTransform;
	public RectTransform CachedRectTransform
        {
		get
                {
			// Fetched on first use; RequireComponent ensures that one exists.
			if(cachedRectTransform == null){
				cachedRectTransform = GetComponent<RectTransform>();
			}
			return cachedRectTransform;
		}
	}
}
