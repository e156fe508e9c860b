// Stand-in for the screen recorder plug-in (namespace Recorder): reports start and stop; records nothing.
using UnityEngine;

namespace Recorder
{
    public class RecordManager : MonoBehaviour
    {
        public void StartRecord() => Debug.Log("Recorder: recording started");
        public void StopRecord() => Debug.Log("Recorder: recording stopped");
    }
}
