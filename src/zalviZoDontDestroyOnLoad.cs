/*
 * At Start, keeps its object across scene loads unless DontDestroyEnabled is cleared.
 */
using UnityEngine;

public class zalviZoDontDestroyOnLoad : MonoBehaviour
{
	public bool DontDestroyEnabled = true;

	// 初期化処理
	void Start()
	{
		if (DontDestroyEnabled)
		{
			DontDestroyOnLoad(this);
		}
	}
}
