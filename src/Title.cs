using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Test title screen: Init0 runs on Start, and OnBtn0 shows a sample alert with cancel and OK
/// buttons that only log.
/// </summary>
public class Title : Manager {
	// Use this for initialization

		void Start ()
	{
		// Init0 loads the save, so the data and a new game's defaults come first, as in Camp.LoadProc.
		Data.Load();
		Save.Init();
        Init0();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnBtn0()
	{
	    // The long third line of text exercises wrapping in the alert body.
	    AlertViewController.Show("テスト",
	        "あいうえお\n" +
            "かきくけこ\n" +
	        "ああああああああああいいいいいいいいいいうううううううううう"
	        , new AlertViewOptions
	        {
	            cancelButtonTitle = "キャンセル",
                cancelButtonDelegate = () => { Util.Log("Title#Start Cancel"); },
                okButtonTitle = "OK",
                okButtonDelegate = () => { Util.Log("Title#Start OK"); },
            });
	}

}
