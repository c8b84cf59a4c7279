/*
 * Shows a popup prefab with optional Cancel and OK buttons. Show clones the prefab, and
 * ShowInstance applies the button options and activates it. Each button runs its delegate and then
 * destroys the popup, recording in _typeClose which button closed it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button settings for a popup; a null title hides that button.
/// </summary>
public class PopupBtnOptions {
	public string cancelButtonTitle;
	public System.Action cancelButtonDelegate;

	public string okButtonTitle;
	public System.Action okButtonDelegate;
}

public class PopupBase : MonoBehaviour
{
	[SerializeField]
	private Button				cancelButton;
	[SerializeField]
	private Text				cancelButtonLabel;

	[SerializeField]
	private Button	okButton;
	[SerializeField]
	private Text	okButtonLabel;

	private System.Action cancelButtonDelegate;
	private System.Action		okButtonDelegate;

	public	int		_typeClose = 0;	 // これがdestroy時に消えてしまう

	protected static PopupBase Show( GameObject prefab, PopupBtnOptions options = null )
    {
		GameObject	obj = Instantiate( prefab );
		return	ShowInstance( obj, options );
	}

	protected static PopupBase ShowInstance( GameObject obj, PopupBtnOptions options = null )
    {
		var popup	= obj.GetComponent<PopupBase>();

		popup.UpdateContent( options );
		obj.SetActive( true );

		return popup;
	}

	public void UpdateContent( PopupBtnOptions options = null )
    {
		if ( options != null ) {
			// The cancel button's parent stays shown while either title is set.
			cancelButton.transform.parent.gameObject.SetActive( ( options.cancelButtonTitle != null ) || ( options.okButtonTitle != null ) );
			cancelButton.gameObject.SetActive( options.cancelButtonTitle != null );
			cancelButtonLabel.text			= options.cancelButtonTitle ?? string.Empty;
			cancelButtonDelegate            = options.cancelButtonDelegate;
			
			okButton.gameObject.SetActive( options.okButtonTitle != null );
			okButtonLabel.text				= options.okButtonTitle ?? string.Empty;
			okButtonDelegate				= options.okButtonDelegate;
		}
		else {
			cancelButton.gameObject.SetActive( false );
			okButton.gameObject.SetActive( true );
			okButtonLabel.text = "OK";
		}

		StartAnimOpen();
	}
	virtual protected void StartAnimOpen() { }

	/// <summary>
	/// type is 0 when called directly, 1 from Cancel and 2 from OK.
	/// </summary>
	public void Dismiss( int type = 0 )
    {
		_typeClose = type;
		Destroy( gameObject );
	}

	public void OnPressCancelButton()
    {
		// The delegate runs before Destroy, so it can still read the popup's state.
		if ( cancelButtonDelegate != null ) {
			cancelButtonDelegate();
		}
		Dismiss( 1 );
	}

	public void OnPressOKButton()
    {
		if ( okButtonDelegate != null ) {
			okButtonDelegate();
		}
		Dismiss( 2 );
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
