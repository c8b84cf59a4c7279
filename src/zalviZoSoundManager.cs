using UnityEngine;

/// <summary>
/// Sounds in named groups: each group is a child object of SoundMgr holding one AudioSource per sound.
/// </summary>
public class zalviZoSoundManager : MonoBehaviour
{
	// Resources folder the sound files are loaded from.
	public string SoundFolder = "";

	// An existing group (e.g. SoundMgr kept across scenes) is reused.
	public void CreateGroup( string name )
	{
		if ( transform.Find( name ) != null ) {
			return;
		}
		GameObject obj = new GameObject( name );
		obj.transform.SetParent( transform );
	}

	// A sound already loaded in the group (SoundMgr kept across scenes) is returned, not loaded again.
	public AudioSource LoadResourcesSound( string group, string file )
	{
		AudioClip clip = Resources.Load<AudioClip>( SoundFolder + file );
		foreach ( AudioSource old in transform.Find( group ).GetComponents<AudioSource>() ) {
			if ( old.clip == clip ) {
				return old;
			}
		}
		AudioSource src = transform.Find( group ).gameObject.AddComponent<AudioSource>();
		src.playOnAwake = false;
		src.clip = clip;
		return src;
	}

	// Stops every sound of the group.
	public void Stop( string group )
	{
		foreach ( AudioSource src in transform.Find( group ).GetComponents<AudioSource>() ) {
			src.Stop();
		}
	}
}
