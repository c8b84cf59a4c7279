// Stand-in for the Unity engine: UnityEngine.Events and UnityEngine.EventSystems.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	// Listeners added by the scene builder stand for the inspector wiring: Instantiate copies them.
	[Serializable]
	public class UnityEvent<T0>
	{
		[SerializeField] private List<Action<T0>> m_Calls = new List<Action<T0>>();

		public void AddListener( Action<T0> call ) { m_Calls.Add( call ); }
		public void Invoke( T0 arg0 ) { foreach ( Action<T0> call in m_Calls.ToArray() ) call( arg0 ); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 delta { get; set; }
	}

	public interface IPointerEnterHandler { void OnPointerEnter( PointerEventData eventData ); }
	public interface IBeginDragHandler { void OnBeginDrag( PointerEventData eventData ); }
	public interface IEndDragHandler { void OnEndDrag( PointerEventData eventData ); }
}
