// Stand-in for the FMOD for Unity audio plug-in: there is no audio device here, so starting an
// event instance logs its event's path.
using System;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;
    }

    public struct EventInstance
    {
        internal string path;

        public void start() => Debug.Log("sound: " + path);
    }

    public static class RuntimeManager
    {
        public static EventInstance CreateInstance(EventReference eventReference) => new EventInstance { path = eventReference.Path };
    }
}
