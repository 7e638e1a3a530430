// Stand-in for Everyplay (gameplay video recording and sharing): nothing is filmed or shown. It logs what it is
// asked (one line each), keeps the recording and face-camera session state, and raises its events on the next frame
// as the SDK does: RecordingStarted/Stopped and FaceCamSessionStarted/Stopped when the state changes, the face-camera
// permission (granted) when asked, ReadyForRecording(true) to each new subscriber. No thumbnail is ever made.
using System;
using UnityEngine;
#pragma warning disable CS0067 // events the game subscribes to that no answer here raises

public static class Everyplay
{
	public enum FaceCamPreviewOrigin { BottomRight }

	static bool recording, faceCamSession;

	public static event Action RecordingStarted;
	public static event Action RecordingStopped;
	public static event Action<string> ThumbnailReadyAtFilePath;
	public static event Action<bool> FaceCamRecordingPermission;
	public static event Action FaceCamSessionStarted;
	public static event Action FaceCamSessionStopped;
	public static event Action<bool> ReadyForRecording
	{
		// The handler is never stored here: it gets a single true on the next frame and removing
		// it does nothing, whereas the SDK's event keeps its subscribers and raises it when
		// recording becomes ready.
		add { if (value != null) PluginCallbacks.Post(() => value(true)); }
		remove { }
	}

	static void Log(string what) { Debug.Log("Everyplay: " + what); }

	/// <summary>
	/// Always true in this stub, whatever the device, where the Everyplay SDK asks the device
	/// whether it can record.
	/// </summary>
	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static bool FaceCamIsVideoRecordingSupported() { return true; }
	public static bool FaceCamIsSessionRunning() { return faceCamSession; }
	public static int GetUserInterfaceIdiom() { return 0; }

	public static void StartRecording()
	{
		Log("start recording");
		if (recording) return;
		recording = true;
		PluginCallbacks.Post(() => { if (RecordingStarted != null) RecordingStarted(); });
	}

	public static void StopRecording()
	{
		Log("stop recording");
		if (!recording) return;
		recording = false;
		PluginCallbacks.Post(() => { if (RecordingStopped != null) RecordingStopped(); });
	}

	public static void FaceCamStartSession()
	{
		Log("face camera session start");
		if (faceCamSession) return;
		faceCamSession = true;
		PluginCallbacks.Post(() => { if (FaceCamSessionStarted != null) FaceCamSessionStarted(); });
	}

	public static void FaceCamStopSession()
	{
		Log("face camera session stop");
		if (!faceCamSession) return;
		faceCamSession = false;
		PluginCallbacks.Post(() => { if (FaceCamSessionStopped != null) FaceCamSessionStopped(); });
	}

	public static void FaceCamRequestRecordingPermission()
	{
		Log("face camera permission asked");
		PluginCallbacks.Post(() => { if (FaceCamRecordingPermission != null) FaceCamRecordingPermission(true); });
	}

	public static void LoadThumbnailFromFilePath(string path, Action<Texture2D> onLoaded, Action<string> onError)
	{
		Log("load thumbnail " + path);
		PluginCallbacks.Post(() => { if (onError != null) onError("no thumbnail: nothing is recorded here"); });
	}

	public static void Show() { Log("show"); }
	public static void PlayLastRecording() { Log("play last recording"); }
	public static void ShowSharingModal() { Log("show sharing"); }
	public static void SetMetadata(string key, object value) { Log("metadata " + key + " = " + value); }
	public static void SetDisableSingleCoreDevices(bool disable) { Log("disable single core devices " + disable); }
	public static void SetLowMemoryDevice(bool lowMemory) { Log("low memory device " + lowMemory); }
	public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { Log("face camera preview origin " + origin); }
	public static void FaceCamSetPreviewScaleRetina(bool retina) { Log("face camera preview retina " + retina); }
	public static void FaceCamSetPreviewBorderWidth(int width) { Log("face camera preview border " + width); }
	public static void FaceCamSetPreviewSideWidth(int width) { Log("face camera preview side " + width); }
	public static void FaceCamSetPreviewPositionX(int x) { Log("face camera preview x " + x); }
	public static void FaceCamSetPreviewPositionY(int y) { Log("face camera preview y " + y); }
}
