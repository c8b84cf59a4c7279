/*
 * Popup for saving or loading over the network. Start shows the stored ID and prefills the input
 * with it. Each button asks for confirmation, then calls Camp's NetSave with this popup's Canvas,
 * or NetLoad with the ID typed into the input.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNetSave : PopupBase {

    [SerializeField] Text _txtID;
    [SerializeField] InputField _inputID;
    
    /// <summary>
    /// The prefab is loaded on the first Show and cached in a static field.
    /// </summary>
    public static PopupBase Show( PopupBtnOptions options=null ) {
	    if (prefab == null) {
		    prefab = Resources.Load("Prefabs/UI/PopupNetSave") as GameObject;
	    }
	    return Show(prefab, options);
    }
	
    public void OnClickBtnSave() {
	    AlertViewController.Show( Data.g("ntsv"), Data.g("ntsvex2"),
		    new AlertViewOptions {
			    cancelButtonTitle = Data.g("iie"),
			    cancelButtonDelegate = () => { },
			    okButtonTitle = Data.g("yes"),
			    okButtonDelegate = () => {
				    Camp.Instance.NetSave(GetComponent<Canvas>(), null);
			    },
		    });
    }
    
    public void OnClickBtnLoad() {
	    AlertViewController.Show( Data.g("ntld"), Data.g("ntldex2"),
		    new AlertViewOptions {
			    cancelButtonTitle = Data.g("iie"),
			    cancelButtonDelegate = () => { },
			    okButtonTitle = Data.g("yes"),
			    okButtonDelegate = () => {
				    // Read when OK is pressed, not when the load button was clicked.
				    string retStr = _inputID.text;
				    Camp.Instance.NetLoad( retStr, GetComponent<Canvas>());
			    },
		    });
    }    
    
    // Use this for initialization
	void Start () {
		string pswd = Save.GetStrPswd();
		_txtID.text = "ID:" + pswd;
		_inputID.text = pswd;
    }
    
    // Update is called once per frame
    void Update () {
        
    }

    private static GameObject prefab = null;
}
