/*
 * Connects a record button and a thumbnail view to the Everyplay plugin. Start subscribes to its
 * events, whose handlers track recording state and load the newest video thumbnail into a static
 * texture shared by every container. The play button toggles recording and swaps the label and
 * icon, and OnEnable rebuilds that label and icon from Everyplay's live recording state,
 * destroying the object where recording is unsupported. Starting the face cam waits for permission
 * when it has not yet been granted.
 */
using UnityEngine;

public class EveryplayUIContainer : MonoBehaviour {

	private bool isRecording = false;
	private bool isPaused = false;
	private bool isRecordingFinished = false;
	private static Texture2D thumbnailTexture;
	
	public Texture[] playIcons;

	public UITexture playIconUI;
	public UITexture previousThumbnail;
	public LocalizedUILabel labelController;

	bool faceCamPermissionGranted = false;
	bool startFaceCamWhenPermissionGranted = false;
	bool faceCamToggleToggle = false;
	
	void Start () 
	{		
		// Handlers are skipped only when recording is unsupported and
		// SettingsViewController.everyplayOn is true; otherwise all five are subscribed.
		if(!Everyplay.IsRecordingSupported()) 
		{
			if (SettingsViewController.everyplayOn)
				return;
		}
		Everyplay.RecordingStarted += RecordingStarted;
		Everyplay.RecordingStopped += RecordingStopped;
		Everyplay.ThumbnailReadyAtFilePath += ThumbnailReadyAtFilePath;
	
		Everyplay.ReadyForRecording += ReadyForRecording;
		
		Everyplay.FaceCamRecordingPermission += FaceCamRecordingPermission;
	}

	void OnDestroy ()
	{
		// Unsubscribes every handler added in Start and OnEnable; removing a handler that was never
		// added is harmless for C# events.
		Everyplay.RecordingStarted -= RecordingStarted;
		Everyplay.RecordingStopped -= RecordingStopped;
		Everyplay.ThumbnailReadyAtFilePath -= ThumbnailReadyAtFilePath;
		
		Everyplay.ReadyForRecording -= ReadyForRecording;
		
	 	Everyplay.FaceCamRecordingPermission -= FaceCamRecordingPermission;
		Everyplay.FaceCamSessionStopped -= StopRecording;
	}
	
	void StartRecording () 
	{
		Everyplay.StartRecording();
	}
	
	void StopRecording () 
	{
		Everyplay.StopRecording();
	}
	
	void RecordingStarted () 
	{
		isRecording = true;
		isPaused = false;
		isRecordingFinished = false;
	}
	
	void RecordingStopped () 
	{
		isRecording = false;
		isRecordingFinished = true;
	}
	
	void ReadyForRecording (bool enabled) 
	{
		
	}
	
	void FaceCamRecordingPermission(bool granted) 
	{
		faceCamPermissionGranted = granted;

		// A start requested by FaceCamToggle before permission is retried on each permission
		// callback until a session is running; only then is the pending flag cleared.
		if(startFaceCamWhenPermissionGranted) {
			faceCamToggleToggle = granted;
			Everyplay.FaceCamStartSession();
			
			if(Everyplay.FaceCamIsSessionRunning()) {
				startFaceCamWhenPermissionGranted = false;
			}
		}
	}
	
	private void FaceCamToggle() {
		if(faceCamPermissionGranted)
		{
			// faceCamToggleToggle holds the wanted face cam state; a session is started or stopped
			// only when the running state differs from it.
			faceCamToggleToggle = !faceCamToggleToggle;
			if(faceCamToggleToggle) {
				if(!Everyplay.FaceCamIsSessionRunning()) {
					Everyplay.FaceCamStartSession();
				}
			} else {
				if(Everyplay.FaceCamIsSessionRunning()) {
					Everyplay.FaceCamStopSession();
				}
			}
		} else {
			Everyplay.FaceCamRequestRecordingPermission();
			startFaceCamWhenPermissionGranted = true;
		}
	}
	
	void OpenEveryplay () 
	{
		Everyplay.Show();
	}
	
	void EditVideo () 
	{
		Everyplay.PlayLastRecording();
	}
	
	
	void ShareVideo () 
	{
		Everyplay.ShowSharingModal();
	}
	
	void ThumbnailReadyAtFilePath(string path)
 	{
 		Everyplay.LoadThumbnailFromFilePath (path, ThumbnailSuccess, ThumbnailError);
	}

  	private void ThumbnailSuccess(Texture2D texture) {
	    if(texture != null) {
			// Kept in a static field so a container enabled later can show this thumbnail in
			// OnEnable.
			EveryplayUIContainer.thumbnailTexture = texture;
			previousThumbnail.mainTexture = thumbnailTexture;
			previousThumbnail.SetDirty();
		}
  	}
	
  	private void ThumbnailError(string error) {
    	Debug.Log("Thumbnail loading failed: " + error);
    	gameObject.SetActive(false);
  	}

	public void OnEveryplayPlayClick () {
		// The local flag flips at once, before RecordingStarted or RecordingStopped arrives;
		// playIcons needs at least two entries, index 1 while recording and 0 otherwise.
		isRecording = !isRecording;
		
		if (isRecording) {
			labelController.LocalizeLabel ("EVERYPLAY_RECORDING");
			StartRecording ();
			playIconUI.mainTexture = playIcons [1];
		} else {
			labelController.LocalizeLabel ("EVERYPLAY_WATCH");
			StopRecording ();
			playIconUI.mainTexture = playIcons [0];
		}
	}

	public void OnEveryplayOpenClick () {
		ShareVideo ();
	}

	public void OnEnable () {
		if (!Everyplay.IsRecordingSupported ()) {
			Destroy (gameObject);
			return;
		}

		if (thumbnailTexture != null) {
			previousThumbnail.mainTexture = thumbnailTexture;
			previousThumbnail.SetDirty ();
		}

		if (Everyplay.IsRecording ()) {
			labelController.LocalizeLabel ("EVERYPLAY_RECORDING");
			playIconUI.mainTexture = playIcons [1];
			isRecording = true;

			// Removed first, so enabling again while recording adds no second handler.
			Everyplay.FaceCamSessionStopped -= StopRecording;
			Everyplay.FaceCamSessionStopped += StopRecording;
			// With StopRecording now subscribed, if Everyplay raises FaceCamSessionStopped for
			// this stop, the recording is ended as well.
			Everyplay.FaceCamStopSession ();
		}	else {
			labelController.LocalizeLabel ("EVERYPLAY_WATCH");
			playIconUI.mainTexture = playIcons [0];
			isRecording = false;
		}
	}
}
