/*
 * Scrolls a list of data items in a ScrollRect, vertically when isTate is set and horizontally
 * otherwise, and snaps the content to each cell's stored offset. Padding lets the first and last
 * cells sit mid-view. A subclass fills tableData, overrides CellSizeAtIndex and calls
 * UpdateContents, which sizes the content, creates only the cells that reach the visible rect and
 * recycles them as scrolling goes on. A small mode machine links the drag handlers, Update and
 * LateUpdate: ending a drag starts a coast, a slowed coast calls ToCell, and LateUpdate plays
 * ToCell's animation. Each change of the current cell is reported to the listener and delegate and
 * marks that cell selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent( typeof( ScrollRect ) )]
public class PagingViewController<T> : ViewController, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Offset of each cell's leading edge from the first cell's, filled by UpdateContentSize and
	/// used as that cell's snap target.
	/// </summary>
	private float[]		poss;

	protected List<T> tableData = new List<T>();
	[SerializeField]
	private float		spacingSize = 4f;

	private UnityEngine.RectOffset	padding;

	[SerializeField]
	private bool		isTate;

	/// <summary>
	/// Live cell instances in data order, with the first node holding the lowest DataIndex;
	/// ReuseCells moves nodes between the two ends instead of creating new cells.
	/// </summary>
	private LinkedList<TableViewCell<T>> cells = new LinkedList<TableViewCell<T>>();

	private UnityEngine.UI.ScrollRect cachedScrollRect;

	/// <summary>
	/// Cell base instance.
	/// </summary>
	[SerializeField]
	private GameObject cellBase;

	/// <summary>
	/// Visible area in the coordinates used for cell positions, recomputed before cells are placed
	/// or recycled.
	/// </summary>
	private Rect visibleRect;

	/// <summary>
	/// Optional.
	/// Apply paddings to visible rect.
	/// </summary>
	[SerializeField]
	private RectOffset visibleRectPadding;

	private Vector2 prevScrollPos = new Vector2( -1, -1 );
	/// <summary>
	/// Index of the cell last reported as current; -1 makes the next cell count as a change.
	/// </summary>
	private int		lastCelIx	= -1;
	/// <summary>
	/// Position saved on the previous frame while coasting, used to measure how far the content
	/// moved in one frame.
	/// </summary>
	private float	svPos;


	/// <summary>
	/// Gets the cached scroll rect.
	/// </summary>
	/// <value>The cached scroll rect.</value>
	public UnityEngine.UI.ScrollRect CachedScrollRect {
		get {
			if (cachedScrollRect == null) {
				cachedScrollRect = GetComponent<UnityEngine.UI.ScrollRect>();
			}
			return cachedScrollRect;
		}
	}

	virtual protected void Awake() { }
	// override it
	virtual protected float CellSizeAtIndex(int index)
    {
		// Subclasses return each item's size along the scroll axis; the base returns 0 for every
		// index.
		return 0f;
	}

	/// <summary>
	/// Call this when you add, delete or reorder the table view data.
	/// Please call this before calling UpdateContents().
	/// </summary>
	protected void UpdateContentSize()
    {
		// Padding has to be set before the content size below adds it.
		SetPadding();

		// poss holds each cell's snap offset, and spacing is added before every cell but the first,
		// as the cells are laid out. Three cells of 100 with spacing 4 give poss 0, 104, 208 and a
		// length of 308.
		poss	= new float[ tableData.Count ];
		float	pos = 0;
		for ( int i = 0; i < tableData.Count; i++ ) {
			float	len = CellSizeAtIndex( i );
			if ( i > 0 ) {
				pos	+= spacingSize;
			}
			poss[ i ]	= pos;
			pos += len;
		}

		// Only the scroll axis of the content size changes; the other axis keeps its current
		// value.
		Vector2 contentSize = CachedScrollRect.content.sizeDelta;
		if ( isTate ) {
			contentSize.y = padding.top + pos + padding.bottom; 
		}
		else {
			contentSize.x = padding.left + pos + padding.right;
		}
		CachedScrollRect.content.sizeDelta = contentSize;
	}

	/// <summary>
	/// Pads each end by half of the view size minus that end cell's size, so the first and last
	/// cells can sit in the middle. A view of 300 and an end cell of 100 give that end 100. Empty
	/// data gives zero padding, and values are truncated to int.
	/// </summary>
	private void	SetPadding()
	{
		padding = new RectOffset();

		float	rectSize;
		if ( isTate ) {
			rectSize = CachedRectTransform.rect.height;
		}
		else {
			rectSize = CachedRectTransform.rect.width;
		}
		float	top = 0;
		float	bot = 0;
		if ( tableData.Count > 0 ) {
			top	= rectSize - CellSizeAtIndex( 0 );
			bot	= rectSize - CellSizeAtIndex( tableData.Count - 1 );
		}
		top	/= 2;
		bot	/= 2;
		if ( isTate ) {
			padding.top		= (int)top;
			padding.bottom	= (int)bot;
		}
		else {
			padding.left	= (int)top;
			padding.right	= (int)bot;
		}
	}

	/// <summary>
	/// Content position that brings cell ix to its snap point; empty data gives 0, otherwise ix
	/// must be in range.
	/// </summary>
	private float	GetPosCenter( int ix )
	{
		if ( poss.Length == 0 ) {
			return 0;
		}
		return -poss[ ix ];
	}
	private Vector2	GetVectorCenter( int ix )
	{
		if ( poss.Length == 0 ) {
			return Vector2.zero;
		}
		// Vertical content moves toward +y to show later cells and horizontal content toward -x,
		// which is why only the horizontal offset is negated.
		return isTate ? new Vector2( 0, poss[ ix ] ) : new Vector2( -poss[ ix ], 0 );
	}

	public	int		GetCelIx()
	{
		float	nowPos = GetNowPos();
		if ( isTate ) {
			nowPos	= -nowPos;
		}
		int	suu	= tableData.Count;
		// nowPos is the scroll offset negated on both axes. This returns the cell before the first
		// one whose offset minus half its size exceeds the scroll offset. With poss 0, 104, 208
		// and size 100, offset 40 gives 0 and 60 gives 1. Empty data gives -1.
		for ( int i = 1; i < suu; i++ ) {
			if ( nowPos > GetPosCenter( i ) + CellSizeAtIndex( i ) / 2 ) {
				return i - 1;
			}
		}
		return suu - 1;
	}

	public	int		GetSuu()
	{
		return tableData.Count;
	}


	public	void	DelCellAll()
	{
		// Destroys every live cell and empties the list, so the next UpdateContents builds cells
		// anew; the content also goes back to the start.
		for ( var node = cells.First; node != null; node = node.Next ) {
			var cell = node.Value;
			Destroy( cell.gameObject );
		}
		cells		= new LinkedList<TableViewCell<T>>();
		CachedScrollRect.content.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// データが変わるのでスクロールを止める
	/// </summary>
	public	void	StopScroll()
	{
		// Switching to neutral also cancels any coast or snap animation in progress.
		CachedScrollRect.StopMovement();
		_mode = MODE.neutral;
	}

	public	TableViewCell<T>	GetTableViewCellAtIx( int nowCelIx )
	{
		for ( var node = cells.First; node != null; node = node.Next ) {
			var cell = node.Value;
			// Only live cells are searched, so an index outside the recycled set gives null.
			if ( cell.DataIndex == nowCelIx ) {
				return cell;
			}
		}
		return null;
	}

	protected virtual void Start()
	{
		// The template stays hidden and only its clones are shown; scroll changes drive recycling
		// and cell-change reports.
		cellBase.SetActive( false );
		CachedScrollRect.onValueChanged.AddListener( OnScrollPosChanged );
	}

	private TableViewCell<T> CreateCellForIndex( int index )
	{
		var cellObject	= Instantiate( cellBase );
		cellObject.SetActive( true );
		var cell		= cellObject.GetComponent<TableViewCell<T>>();

		// Scale, size and offsets are saved and then restored around SetParent, so the clone keeps
		// the template's layout under the template's own parent.
		Vector3	sca = cell.transform.localScale;
		Vector2	cacheSizeDelta = cell.CachedRectTransform.sizeDelta;
		Vector2	cacheOffsetMin = cell.CachedRectTransform.offsetMin;
		Vector2	cacheOffsetMax = cell.CachedRectTransform.offsetMax;
		cell.transform.SetParent( cellBase.transform.parent );
		cell.transform.localScale	= sca;
		cell.CachedRectTransform.sizeDelta	= cacheSizeDelta;
		cell.CachedRectTransform.offsetMin	= cacheOffsetMin;
		cell.CachedRectTransform.offsetMax	= cacheOffsetMax;

		UpdateCellForIndex( cell, index );
		cells.AddLast( cell );

		return cell;
	}

	private void UpdateCellForIndex( TableViewCell<T> cell, int index )
	{
		cell.DataIndex = index;

		// An index outside the data hides the cell instead of failing, so a cell recycled past
		// either end stays invisible.
		if ( cell.DataIndex >= 0 && cell.DataIndex <= tableData.Count - 1 )
        {
			cell.gameObject.SetActive( true );
			cell.UpdateContent( tableData[ cell.DataIndex ] );
			if ( isTate ) {
				cell.Height = CellSizeAtIndex( cell.DataIndex );
			}
			else {
				cell.Width = CellSizeAtIndex( cell.DataIndex );
			}
		}
		else
        {
            cell.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Vertically, y falls from the content top; horizontally, x rises from its left. Each is
	/// widened by the optional padding.
	/// </summary>
	private void UpdateVisibleRect()
	{
		if ( isTate ) {
			visibleRect.x = CachedScrollRect.content.anchoredPosition.x + visibleRectPadding.left;
			visibleRect.y = -CachedScrollRect.content.anchoredPosition.y + visibleRectPadding.top;
		}
		else {
			visibleRect.x = -CachedScrollRect.content.anchoredPosition.x - visibleRectPadding.left;
			visibleRect.y = CachedScrollRect.content.anchoredPosition.y + visibleRectPadding.top;
		}
		visibleRect.width = CachedRectTransform.rect.width + visibleRectPadding.left + visibleRectPadding.right;
		visibleRect.height = CachedRectTransform.rect.height + visibleRectPadding.top + visibleRectPadding.bottom;
	}

	/// <summary>
	/// Call this when table data is changed.
	/// </summary>
	protected void UpdateContents( int posFirst = -1 )
	{
		// Resetting the mode cancels any pending coast or snap before the layout changes.
		_mode	= MODE.neutral;
		UpdateContentSize();
		UpdateVisibleRect();
		// With no cells yet, this walks positions from the padded start to the first cell that
		// touches the visible rect, creates only that cell, and lets FillVisibleRectWithCells add
		// the rest after it.
		if ( cells.Count < 1 ) {
			if ( isTate ) {
				Vector2 start	= new Vector2( 0, -padding.top );
				for ( int i = 0; i < tableData.Count; i++ ) {
					float		len = CellSizeAtIndex( i );
					Vector2		end	= start + new Vector2( 0, -len );
					// A cell counts as visible if either of its edges lies inside the rect's span.
					if ( start.y <= visibleRect.y && start.y >= visibleRect.y - visibleRect.height ||
						end.y <= visibleRect.y && end.y >= visibleRect.y - visibleRect.height ) {
						var cell	= CreateCellForIndex( i );
						cell.Top	= start;
						break;
					}
					start	= end + new Vector2( 0, -spacingSize );
				}
			}
			else {
				Vector2 start = new Vector2( padding.left, 0 );
				for ( int i = 0; i < tableData.Count; i++ ) {
					float len	= CellSizeAtIndex( i );
					Vector2 end = start + new Vector2( len, 0 );
					if ( start.x >= visibleRect.x && start.x <= visibleRect.x + visibleRect.width ||
						end.x >= visibleRect.x && end.x <= visibleRect.x + visibleRect.width ) {
						var cell = CreateCellForIndex( i );
						cell.Left = start;
						break;
					}
					start = end + new Vector2( spacingSize, 0 );
				}
			}
			FillVisibleRectWithCells();
		}
		else
		{
			// Reuse cells since the cell instances are already created.
			var node = cells.First;
			// Existing cells keep the first cell's index. The others are deselected, renumbered in
			// sequence after it and laid end to end with spacing.
			UpdateCellForIndex( node.Value, node.Value.DataIndex );
			node = node.Next;
			if ( isTate ) {
				while ( node != null ) {
					node.Value.OnChgSel( false );
					UpdateCellForIndex( node.Value, node.Previous.Value.DataIndex + 1 );
					node.Value.Top = node.Previous.Value.Bottom + new Vector2( 0, -spacingSize );
					node = node.Next;
				}
			}
			else {
				while ( node != null ) {
					node.Value.OnChgSel( false );
					UpdateCellForIndex( node.Value, node.Previous.Value.DataIndex + 1 );
					node.Value.Left = node.Previous.Value.Right + new Vector2( spacingSize, 0 );
					node = node.Next;
				}
			}
			FillVisibleRectWithCells();
		}

		// Update the scroll view content position
		lastCelIx = -1;
		// Snaps without animation to posFirst when given, otherwise to the current cell; resetting
		// lastCelIx first means no cell is deselected by that snap.
		if ( tableData.Count > 0 )
		{
			int		nowCelIx	= GetCelIx();
			ToCell( ( posFirst >= 0 ) ? posFirst : nowCelIx, false );
		}
	}

	/// <summary>
	/// Fill more cells to fit the visible rect.
	/// </summary>
	private void FillVisibleRectWithCells()
	{
		// Needs one cell to anchor from, then appends cells after the last one until the data ends
		// or the next start passes the far edge of the visible rect.
		if ( cells.Count < 1 ) {
			return;
		}
		TableViewCell<T> last = cells.Last.Value;
		int celIx = last.DataIndex + 1;

		if ( isTate ) {
			Vector2 start = last.Bottom + new Vector2( 0, -spacingSize );

			while ( celIx < tableData.Count && start.y >= visibleRect.y - visibleRect.height ) {
				TableViewCell<T> cell = CreateCellForIndex( celIx );
				cell.Top = start;
				last = cell;
				celIx = last.DataIndex + 1;
				start = last.Bottom + new Vector2( 0, -spacingSize );
			}
		}
		else {
			Vector2 spaceW = new Vector2( spacingSize, 0 );
			Vector2 start = last.Right + spaceW;

			while ( celIx < tableData.Count && start.x <= visibleRect.x + visibleRect.width ) {
				TableViewCell<T> cell = CreateCellForIndex( celIx );
				cell.Left = start;
				last = cell;
				celIx = last.DataIndex + 1;
				start = last.Right + spaceW;
			}
		}
	}

	/// <summary>
	/// dragging while the pointer is down, yoin while coasting after release, anim while ToCell's
	/// curve plays, neutral otherwise.
	/// </summary>
	private enum MODE {
		dragging,
		yoin,
		anim,
		neutral,
	};
	private MODE _mode = MODE.neutral;

	public	void	OnScrollPosChanged(Vector2 scrollPos)
	{
		UpdateVisibleRect();
		if ( isTate ) {
			// Direction comes from the change since the last call; an unchanged position counts as
			// -1.
			ReuseCells( (scrollPos.y < prevScrollPos.y ) ? 1 : -1 );	// Scroll down if true. left to right
		}
		else {
			ReuseCells( ( scrollPos.x < prevScrollPos.x ) ? 1 : -1 );   // Scroll down if true. left to right
		}
		// A change is reported only when the current cell differs from the one last reported.
		int	nowCelIx	= GetCelIx();
		if ( nowCelIx != lastCelIx ) {
			ChangeCell( nowCelIx );
		}
		lastCelIx		= nowCelIx;
		prevScrollPos	= scrollPos;
	}

	private void ChangeCell( int nowCelIx ) {
		// A negative index, which empty data gives, reports nothing.
		if ( nowCelIx < 0 ) {
			return;
		}

		if ( _lis != null ) {
			_lis.OnChangeCell( nowCelIx );
		}
		if ( _delegateChgCell != null ) {
			_delegateChgCell();
		}
		ChgSels( nowCelIx );
	}

	private void ChgSels( int nowCelIx ) {
		for ( var node = cells.First; node != null; node = node.Next ) {
			var cell = node.Value;
			// Deselects the cell at lastCelIx, so this has to run before lastCelIx takes the new
			// value.
			if ( cell.DataIndex == lastCelIx ) {
				cell.OnChgSel( false );
			}
			if ( cell.DataIndex == nowCelIx ) {
				cell.OnChgSel( true );
			}
		}

	}

	/// <summary>
	/// It simulates recycling cells.
	/// </summary>
	/// <param name="scrollDirection"></param>
	private void ReuseCells(int scrollDirection)
	{
		if ( cells.Count < 1 ) {
			return;
		}
		if ( isTate ) {
			if ( scrollDirection > 0 ) {
				// Scroll down

				var first = cells.First.Value;
				// Moves the first cell to the end while its bottom lies above the visible rect,
				// renumbering it to follow the last cell, and stops at the last data item.
				while ( first.Bottom.y > visibleRect.y ) {
					var last = cells.Last.Value;

					if ( last.DataIndex >= tableData.Count - 1 ) {
						break;
					}
					UpdateCellForIndex( first, last.DataIndex + 1 );
					first.Top = last.Bottom + new Vector2( 0, -spacingSize );

					cells.AddLast( first );
					cells.RemoveFirst();
					first = cells.First.Value;
				}
				FillVisibleRectWithCells();
			}
			else if ( scrollDirection < 0 ) {
				// Scroll up

				var last = cells.Last.Value;
				// Moves the last cell to the front while its top lies below the visible rect,
				// renumbering it to precede the first, and stops at index 0.
				while ( last.Top.y < visibleRect.y - visibleRect.height ) {
					var first = cells.First.Value;

					if ( first.DataIndex <= 0 ) {
						break;
					}
					UpdateCellForIndex( last, first.DataIndex - 1 );
					last.Bottom = first.Top + new Vector2( 0, spacingSize );

					cells.AddFirst( last );
					cells.RemoveLast();
					last = cells.Last.Value;
				}
			}
		}
		else {
			// Horizontally the signs are mirrored: -1 means the position grew, which shows later
			// cells, so the leading cell is recycled to the end.
			if ( scrollDirection < 0 ) {
				// Scroll right

				Vector2 s = new Vector2( spacingSize, 0 );
				var first = cells.First.Value;
				while ( first.Right.x < visibleRect.x ) {
					var last = cells.Last.Value;

					if ( last.DataIndex >= tableData.Count - 1 ) {
						break;
					}
					UpdateCellForIndex( first, last.DataIndex + 1 );
					first.Left = last.Right + s;

					cells.AddLast( first );
					cells.RemoveFirst();
					first = cells.First.Value;
				}
				FillVisibleRectWithCells();
			}
			else if ( scrollDirection > 0 ) {
				// Scroll left

				Vector2 s = new Vector2( -spacingSize, 0 );
				var last = cells.Last.Value;
				while ( last.Left.x > visibleRect.x + visibleRect.width ) {
					var first = cells.First.Value;

					if ( first.DataIndex <= 0 ) {
						break;
					}
					UpdateCellForIndex( last, first.DataIndex - 1 );
					last.Right = first.Left + s;

					cells.AddFirst( last );
					cells.RemoveLast();
					last = cells.Last.Value;
				}
			}
		}
	}

	private	float	GetNowPos()
	{
		return isTate ? CachedScrollRect.content.anchoredPosition.y : CachedScrollRect.content.anchoredPosition.x;
	}

	private void Update() {
		// While coasting, the content snaps to the nearest cell once it moves less than 2 units in
		// a frame.
		if ( _mode == MODE.yoin )
		{
			float pos = GetNowPos();
			float		delta = Mathf.Abs( pos - svPos );
			if ( delta < 2 ) {
				CachedScrollRect.StopMovement();
				ToCell( GetCelIx() );
			}
			svPos = pos;
		}
	}

	[SerializeField]
	private float	animationDuration = 0.3f;
	[SerializeField]
	private float	key1InTangent;
	[SerializeField]
	private float	key2InTangent;
	[SerializeField]
	private float	key1OutTangent = 0.1f;
	[SerializeField]
	private float	key2OutTangent;
	private Vector2	destPosition;
	private Vector2	initialPosition;
	private AnimationCurve	animationCurve;
	private void LateUpdate()
	{
		if ( _mode == MODE.anim )
		{
			// Once time passes the last key, the exact destination is set so the content ends
			// precisely on the cell.
			if ( Time.time >= animationCurve.keys[ animationCurve.length - 1 ].time ) {
				CachedScrollRect.content.anchoredPosition = destPosition;
				_mode = MODE.neutral;
				return;
			}
			// The curve maps time to a 0 to 1 fraction of the way from the start position to the
			// destination.
			Vector2 pos = initialPosition + ( destPosition - initialPosition ) * animationCurve.Evaluate( Time.time );
			CachedScrollRect.content.anchoredPosition = pos;
		}
	}


	private IChangeCell _lis = null;
	private System.Action _delegateChgCell = null;

	public void	SetChangeCellListener( IChangeCell lis )
	{
		_lis		= lis;
		// Registering reports the current cell at once, so the new receiver starts with a value.
		lastCelIx	= GetCelIx();
		ChangeCell( lastCelIx );
	}
	public void SetChangeCellDelegate( System.Action lis )
	{
		_delegateChgCell	= lis;
		lastCelIx			= GetCelIx();
		ChangeCell( lastCelIx );
	}

	public void OnBeginDrag( PointerEventData eventData )
    {
		_mode = MODE.dragging;
    }

	private float	spdLast;
	// ドラッグの指を離した時の終了時のスピードが 0.xx 秒間移動をしてドーン
	public void OnEndDrag( PointerEventData eventData ) {
		_mode	= MODE.yoin;

		svPos	= GetNowPos();

		// The release speed is the pointer's last-frame movement along the scroll axis.
		// Subtracting it from svPos makes the first coasting frame's check include that speed.
		spdLast = isTate ? eventData.delta.y : eventData.delta.x;
		svPos	-= spdLast;
	}

	public	void	ToCell( int ix, bool anim = true )
	{
		// Without animation the selection moves at once; with animation it follows the scroll
		// events raised as the content moves.
		destPosition = GetVectorCenter( ix );
		if ( !anim )
		{
			ChgSels( ix );
		}
		initialPosition = CachedScrollRect.content.anchoredPosition;
		if ( initialPosition == destPosition ) {
			return;	// 移動しても移動しない
		}
		// Two keys span animationDuration from now with values 0 to 1, shaped by the serialized
		// tangents; LateUpdate plays the curve.
		Keyframe	k1 = new Keyframe( Time.time, 0, key1InTangent, key1OutTangent );
		Keyframe	k2 = new Keyframe( Time.time + animationDuration, 1, key2InTangent, key2OutTangent );
		animationCurve	= new UnityEngine.AnimationCurve( new Keyframe[] { k1, k2 } );
		_mode = MODE.anim;
	}
}
