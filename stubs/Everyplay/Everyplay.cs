// Stand-in for the Everyplay replay plug-in: keeps the recording state and prints what it is asked.
using System;
using UnityEngine;

public class Everyplay : MonoBehaviour
{
    public delegate void UploadDidCompleteDelegate(int videoId);
    public static event UploadDidCompleteDelegate UploadDidComplete;

    static bool recording, paused;

    // For the host or tests: a shared replay finished uploading.
    public static void RaiseUploadDidComplete(int videoId)
    {
        Print("UploadDidComplete " + videoId);
        if (UploadDidComplete != null)
            UploadDidComplete(videoId);
    }

    /// <summary>
    /// Always true in this stub, unlike the Everyplay plug-in, which reports false on platforms it
    /// does not support.
    /// </summary>
    public static bool IsSupported() { return true; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }

    public static void StartRecording() { recording = true; paused = false; Print("StartRecording"); }
    public static void PauseRecording() { paused = recording; Print("PauseRecording"); }
    public static void ResumeRecording() { paused = false; Print("ResumeRecording"); }
    public static void StopRecording() { recording = paused = false; Print("StopRecording"); }
    public static void SetMetadata(string key, object val) { Print("SetMetadata " + key + "=" + val); }
    public static void SetTargetFPS(int fps) { Print("SetTargetFPS " + fps); }
    public static void ShowSharingModal() { Print("ShowSharingModal"); }
    public static void PlayLastRecording() { Print("PlayLastRecording"); }
    public static void Show() { Print("Show"); }

    static void Print(string what) { Console.Out.WriteLine("[Everyplay] " + what); }
}
