/*
 * Base view for one row of a scrolling table. A subclass fills it from an item of type T through
 * UpdateContent and reacts to selection through OnChgSel, while DataIndex records which item it
 * shows. The size and edge properties all read and write the shared CachedRectTransform, so a
 * layout can stack cells by setting one cell's Top to the previous cell's Bottom.
 */
using UnityEngine;

public class TableViewCell<T> : ViewController
{
        public virtual void UpdateContent(T itemData) { }
        public int  DataIndex { get; set; }

        /// <summary>
        /// Reads and writes sizeDelta.y, which equals the drawn height only when the vertical
        /// anchors coincide.
        /// </summary>
        public float Height
        {
                set
                {
                        Vector2 size = CachedRectTransform.sizeDelta;
                        size.y = value;
                        CachedRectTransform.sizeDelta = size;
                }
                get
                {
                        return CachedRectTransform.sizeDelta.y;
                }
        }

	public Vector2 Top
        {
		get
                {
			// Local corners run bottom-left, top-left, top-right, bottom-right, so index 1 gives
			// the top edge relative to the pivot. With height 100 and pivot y 0.5 it is 50, and an
			// anchoredPosition y of -200 yields a Top y of -150.
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			return CachedRectTransform.anchoredPosition + new Vector2(0, corners[1].y);
		}
		set
                {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			// Inverts the getter, moving the cell so that its top edge lands on value.
			CachedRectTransform.anchoredPosition = value - new Vector2(0, corners[1].y);
		}
	}

	public Vector2 Bottom
        {
		get
                {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			return CachedRectTransform.anchoredPosition + new Vector2(0, corners[3].y);
		}
		set {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			CachedRectTransform.anchoredPosition = value - new Vector2(0, corners[3].y);
		}
	}

        public float Width
        {
                set
                {
                        Vector2 size = CachedRectTransform.sizeDelta;
                        size.x = value;
                        CachedRectTransform.sizeDelta = size;
                }
                get
                {
                        return CachedRectTransform.sizeDelta.x;
                }
        }
	    
	public Vector2 Left
        {
		get
                {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			return CachedRectTransform.anchoredPosition + new Vector2(corners[0].x, 0);
		}
		set
                {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			CachedRectTransform.anchoredPosition = value - new Vector2(corners[0].x, 0);
		}
	}

	public Vector2 Right
        {
		get
                {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			return CachedRectTransform.anchoredPosition + new Vector2(corners[2].x, 0);
		}
		set {
			Vector3[] corners = new Vector3[4];
			CachedRectTransform.GetLocalCorners( corners );
			CachedRectTransform.anchoredPosition = value - new Vector2(corners[2].x, 0);
		}
	}

        public virtual void OnChgSel(bool sel){}
}
