using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The pointer-enter handler is empty, so this component has no effect.
/// </summary>
public class MouseEvent : MonoBehaviour, IPointerEnterHandler {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnPointerEnter( PointerEventData eventData)
	{
		
	}
}
