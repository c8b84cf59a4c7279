/*
 * Runs a group of pre-placed Toggles as a single-choice menu. Awake hides every toggle in both
 * serialized pools and resets their counters. AddTgl and AddTglBase each take the next unused
 * toggle from their pool, label it and append it to one shared list in call order. When a toggle
 * turns on, OnChgTgl reports the position of the first on toggle in that list. So the indices
 * callers see follow the order of the Add calls across both pools.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuTgl : MonoBehaviour
{
	private IChangeMenuTgl			_listener;
	private System.Action			_delegateChgTgl = null;
	/// <summary>
	/// Holds the list position last reported, but it is written only in the branch that invokes the
	/// delegate.
	/// </summary>
	public	int						_ixNow = -1;
	[SerializeField]
	private Toggle[]				_tglBases;
	private int						ixTgl = 0;
	[SerializeField]
	private Image					_base;	// グループ全部を囲んでいるUI
	[SerializeField]
	private Toggle[]				_tglBases2;
	private int						ixTgl2 = 0;
	private ArrayList				_tgls;
	[SerializeField]
	private Text					_txtHead;


	public	void	SetListener( IChangeMenuTgl lis )
	{
		_listener = lis;
	}
	public	void	SetChangeTglDelegate( System.Action lis )
	{
		_delegateChgTgl = lis;
	}


	public Toggle	AddTgl( string txt, bool isOn = false, bool isActive = true )
	{
		// Once the pool is used up, this returns null and leaves the list unchanged.
		if ( ixTgl >= _tglBases.Length ) {
			print( "MenuTgl#AddTgl ERROR! suu=" + ixTgl );
			return null;
		}

		Toggle	tgl = _tglBases[ ixTgl++ ];
		tgl.gameObject.SetActive( true );
		tgl.interactable = isActive;

		Text	text = tgl.GetComponentInChildren<Text>();
		text.text	= txt;

		tgl.isOn = isOn;

		_tgls.Add( tgl );

		return	tgl;
	}

	public void	AddTglBase( string txt, bool isOn = false, bool isActive = true )
	{
		if ( ixTgl2 >= _tglBases2.Length ) {
			print( "MenuTgl#AddTgl ERROR! suu=" + ixTgl2 + " len=" + _tglBases2.Length );
			return;
		}

		Toggle	tgl = _tglBases2[ ixTgl2++ ];
		tgl.gameObject.SetActive( true );
		_base.gameObject.SetActive( true );
		// A toggle in this pool that was laid out with zero x scale is restored to unit scale so
		// it can be seen.
		if ( tgl.transform.localScale.x == 0 ) {
			Vector3	sca = tgl.transform.localScale;
			sca.x = 1;
			sca.y = 1;
			sca.z = 1;
			tgl.transform.localScale = sca;
		}
		tgl.interactable = isActive;

		Text	text = tgl.GetComponentInChildren<Text>();
		text.text	= txt;

		tgl.isOn = isOn;

		_tgls.Add( tgl );
	}

	public	void	SetHead( string txt )
	{
		_txtHead.text = txt;
	}


	/// <summary>
	/// 選ばれたらこれが呼ばれる
	/// </summary>
	/// <param name="tgl"></param>
	public	void	OnChgTgl( Toggle tgl )
	{
		if ( !tgl.isOn ) {
			return;	// 切れたときはイベントを寄越さないでくれ
		}

		// Reports the first toggle found on by its position in the list, not the toggle passed in,
		// so if several are on the lowest index wins.
		for ( int i = 0; i < _tgls.Count; i++ ) {
			if ( ( _tgls[ i ] as Toggle ).isOn ) {
				if ( _listener != null ) {
					_listener.OnChgMenuTgl( i );
				}
				if ( _delegateChgTgl != null ) {
					_ixNow	= i;
					_delegateChgTgl();
				}
				break;
			}
		}
	}

	public	void		ChgTgl( int no )
	{
		// Clearing all first leaves just the chosen toggle on; no must be a valid index into the
		// list.
		AllOff();
		(_tgls[ no ] as Toggle).isOn = true;
	}

	public	void		AllOff()
	{
		for ( int i = 0; i < _tgls.Count; i++ ) {
			Toggle	tgl = _tgls[ i ] as Toggle;
			tgl.isOn = false;
		}
	}

    void Awake()
    {
		for ( int i = 0; i < _tglBases.Length; i++ )
		{
			Toggle	tgl = _tglBases[ i ];
			tgl.gameObject.SetActive(false);
		}
		ixTgl = 0;

		for ( int i = 0; i < _tglBases2.Length; i++ ) {
			Toggle	tgl = _tglBases2[ i ];
			tgl.gameObject.SetActive( false );
		}
		ixTgl2 = 0;

		// The list is created here, so AddTgl and AddTglBase only work after Awake.
		_tgls = new ArrayList();
	}
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
