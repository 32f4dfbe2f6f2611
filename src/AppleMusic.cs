using UnityEngine;
using System.Runtime.InteropServices;

public class AppleMusic : MonoBehaviour 
{
	string status = string.Empty;
	string url = string.Empty;
	
	#if UNITY_IOS
	[DllImport("__Internal")]
	private static extern void _PGAudioStreamPlayerPlayAudio(string url);

	[DllImport("__Internal")]
	private static extern void _PGAudioStreamPlayerStopCurrentAudio();

	[DllImport ("__Internal")]
	private static extern bool _PGAudioStreamPlayerIsPlaying();
	#else
	private static void _PGAudioStreamPlayerPlayAudio(string url) {}

	private static void _PGAudioStreamPlayerStopCurrentAudio() {}

	private static bool _PGAudioStreamPlayerIsPlaying() { return false; }
	#endif

	void Update()
	{
		if (status.Equals("Loading")){
			#if UNITY_IOS
			if (_PGAudioStreamPlayerIsPlaying()){
				status = "Playing";
			}
			#endif 
		}

		if (status.Equals("Playing")){
			#if UNITY_IOS
			if (!_PGAudioStreamPlayerIsPlaying()){
				
				PlayPreview(url);
			}
			#endif 
		}
	}

	public void PlayPreview(string inputurl)
	{
		status = "Loading";
		url = inputurl;
		#if UNITY_IOS
		_PGAudioStreamPlayerPlayAudio (url);
		#endif
	
	}

	public void PlayPreviewTest(){
		this.status = "Loading";
		this.url = "http://a1389.phobos.apple.com/us/r30/Music3/v4/47/0e/15/470e1567-2fad-d5aa-a27c-2259cf455cff/mzaf_5793296909284481513.plus.aac.p.m4a";
		#if UNITY_IOS
		_PGAudioStreamPlayerPlayAudio (this.url);
		#endif
	}

	public void Stop(){
		status = "Stop";
		#if UNITY_IOS
		_PGAudioStreamPlayerStopCurrentAudio ();
		#endif
	}


	public void US()
	{
		Application.OpenURL("https://itunes.apple.com/us/album/something-for-the-pain/id900032785?i=900032829&ign-mpt=uo%3D4");
	}

	public void HK()
	{
		Application.OpenURL("https://itunes.apple.com/hk/album/something-for-the-pain/id900032785?i=900032829&ign-mpt=uo%3D4");
	}
}
