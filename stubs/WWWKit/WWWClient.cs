// Stand-in for the WWWKit HTTP client: each request goes to the in-process SaveServer, and the answer comes on a later frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WWWKit
{
	public class WWWClient
	{
		public delegate void FinishedDelegate(WWW www);
		public delegate void DisposedDelegate();

		public FinishedDelegate OnDone { get; set; }
		public FinishedDelegate OnFail { get; set; }
		public DisposedDelegate OnDisposed { get; set; }
		// seconds before OnDisposed; the in-process server always answers on the next frame, well within it
		public float Timeout { get; set; }

		MonoBehaviour _host;
		Dictionary<string, string> _data = new Dictionary<string, string>();

		public WWWClient(MonoBehaviour host, string url)
		{
			// url is never contacted: requests go to the stand-in server
			_host = host;
		}

		public void AddData(string fieldName, string value)
		{
			_data[fieldName] = value;
		}

		public void Request()
		{
			_host.StartCoroutine(Run());
		}

		IEnumerator Run()
		{
			yield return null;
			// the in-process server always answers, so OnFail (transport error) never fires
			if(OnDone != null) OnDone(new WWW(SaveServer.Handle(_data), null));
		}
	}
}
