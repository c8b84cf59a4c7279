using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A null title hides that button, and a null delegate makes the button only close the alert.
/// spr shows an image: himg > 0 sets its height, 0 keeps its native size.
/// </summary>
public class AlertViewOptions {
	public string cancelButtonTitle;
	public System.Action cancelButtonDelegate;

	public string okButtonTitle;
	public System.Action okButtonDelegate;

	public Sprite spr;
	public float himg;
}

public class AlertViewController : ViewController
{
	[SerializeField]
	private Text	titleLabel;
	[SerializeField]
	private Text	messageLabel;
	[SerializeField]
	private Image	image;

	[SerializeField]
	private Button	cancelButton;
	[SerializeField]
	private Text	cancelButtonLabel;

	[SerializeField]
	private Button	okButton;
	[SerializeField]
	private Text	okButtonLabel;

	private System.Action	cancelButtonDelegate;
	private System.Action	okButtonDelegate;

	public static AlertViewController Show( string title, string message, AlertViewOptions options = null )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefabs/UI/AlertView" ) as GameObject );
		var alert = obj.GetComponent<AlertViewController>();

		// Content is set before activation, like PopupBase.ShowInstance.
		alert.UpdateContent( title, message, options );
		obj.SetActive( true );

		return alert;
	}

	private void UpdateContent( string title, string message, AlertViewOptions options )
	{
		titleLabel.text		= title;
		messageLabel.text	= message;

		if ( options != null ) {
			cancelButton.gameObject.SetActive( options.cancelButtonTitle != null );
			cancelButtonLabel.text	= options.cancelButtonTitle ?? string.Empty;
			cancelButtonDelegate	= options.cancelButtonDelegate;

			okButton.gameObject.SetActive( options.okButtonTitle != null );
			okButtonLabel.text		= options.okButtonTitle ?? string.Empty;
			okButtonDelegate		= options.okButtonDelegate;
		}
		else {
			// Without options, only an OK button labelled OK shows, and it only closes.
			cancelButton.gameObject.SetActive( false );
			okButton.gameObject.SetActive( true );
			okButtonLabel.text = "OK";
		}

		Sprite spr = ( options != null ) ? options.spr : null;
		image.gameObject.SetActive( spr != null );
		if ( spr != null ) {
			image.sprite = spr;
			image.SetNativeSize();
			if ( options.himg > 0 ) {
				// Scaled to the height himg, keeping the sprite's aspect.
				RectTransform rect = image.GetComponent<RectTransform>();
				rect.sizeDelta = rect.sizeDelta * ( options.himg / rect.sizeDelta.y );
			}
		}
	}

	// A button closes the alert first, then calls its delegate (which may open the next alert or load a scene).
	public void OnPressCancelButton()
	{
		Destroy( gameObject );
		if ( cancelButtonDelegate != null ) {
			cancelButtonDelegate();
		}
	}

	public void OnPressOKButton()
	{
		Destroy( gameObject );
		if ( okButtonDelegate != null ) {
			okButtonDelegate();
		}
	}
}
