// Stand-in for the Unity engine: UnityEngine.UI (plain state, events, no drawing; Text prints to the screen).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent( typeof( RectTransform ) )]
	public class Graphic : MonoBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;

		// A new value on an active text is printed.
		public string text {
			get { return m_Text; }
			set { value = value ?? ""; if ( m_Text == value ) return; m_Text = value; Engine.Print( this ); }
		}
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		internal override void EnabledChanged() { if ( enabled && !string.IsNullOrEmpty( m_Text ) ) Engine.Print( this ); }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// The sprite's pixel size.
		public void SetNativeSize()
		{
			if ( m_Sprite != null ) ( (RectTransform)transform ).sizeDelta = new Vector2( m_Sprite.rect.width, m_Sprite.rect.height );
		}
	}

	[RequireComponent( typeof( RectTransform ) )]
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }

		// Fires only on a change; turning on turns the group's other active toggles off first.
		public bool isOn {
			get { return m_IsOn; }
			set {
				if ( m_IsOn == value ) return;
				bool inGroup = m_Group != null && gameObject.activeInHierarchy;
				if ( !value && inGroup && !m_Group.allowSwitchOff && m_Group.OthersOn( this ).Count == 0 ) return;
				m_IsOn = value;
				if ( value && inGroup ) {
					foreach ( Toggle t in m_Group.OthersOn( this ) ) t.isOn = false;
				}
				onValueChanged.Invoke( value );
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal System.Collections.Generic.List<Toggle> OthersOn( Toggle self )
		{
			var list = new System.Collections.Generic.List<Toggle>();
			foreach ( Toggle t in Engine.Active( typeof( Toggle ) ) ) {
				if ( t != self && t.group == this && t.isOn ) list.Add( t );
			}
			return list;
		}

		public void SetAllTogglesOff()
		{
			bool old = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach ( Toggle t in OthersOn( null ) ) t.isOn = false;
			m_AllowSwitchOff = old;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		// Clamped to 0..1 (the code sets no other range); fires only on a change.
		public float value {
			get { return m_Value; }
			set {
				float v = Math.Min( Math.Max( value, 0f ), 1f );
				if ( v == m_Value ) return;
				m_Value = v;
				onValueChanged.Invoke( v );
			}
		}
	}

	[RequireComponent( typeof( RectTransform ) )]
	public class ScrollRect : MonoBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }

		// 0..1 over the part of the content outside the view (this object's rect): x grows as the content moves left, y falls as it moves up.
		public Vector2 normalizedPosition {
			get {
				Rect view = ( (RectTransform)transform ).rect;
				Vector2 p = m_Content.anchoredPosition;
				float hx = m_Content.sizeDelta.x - view.width;
				float hy = m_Content.sizeDelta.y - view.height;
				return new Vector2( -p.x / ( hx > 0 ? hx : 1 ), 1 - p.y / ( hy > 0 ? hy : 1 ) );
			}
		}

		// No inertia is simulated, so there is nothing to stop.
		public void StopMovement() { }

		// The content moved (by code or by a drag): an active scroll view tells its listeners at once.
		internal void ContentMoved()
		{
			if ( enabled && Engine.Wakeable( gameObject ) ) onValueChanged.Invoke( normalizedPosition );
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class ContentSizeFitter : MonoBehaviour { }

	public class Outline : MonoBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color( 0, 0, 0, 0.5f );

		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
	}
}
