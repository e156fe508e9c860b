/*
 * Forwards the start and save button presses to a RecordManager; saving stops the recording.
 */
using UnityEngine;
using UnityEngine.UI;
using Recorder;


public class RecordUI : MonoBehaviour
{
  public RecordManager recordManager;
 
  public void StartRecording()
  {
    recordManager.StartRecord();
  }

  public void SaveRecording()
  {
    recordManager.StopRecord();
  }
}
