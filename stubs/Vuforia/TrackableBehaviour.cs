// Stand-in for Vuforia's TrackableBehaviour: a target the AR camera may find; tells its registered handlers when
// tracking changes. Here the change comes from the player's "ar found" / "ar lost" (SetTrackingAll).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND,
            UNKNOWN,
            UNDEFINED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        public string trackableName;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName
        {
            get { return string.IsNullOrEmpty(trackableName) ? name : trackableName; }
        }

        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        public void SetStatus(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler h in handlers.ToArray())
            {
                try
                {
                    h.OnTrackableStateChanged(previous, newStatus);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The AR camera finds (TRACKED) or loses (NOT_FOUND) every active, enabled target; returns how many.
        public static int SetTrackingAll(bool found)
        {
            int count = 0;
            foreach (TrackableBehaviour t in FindObjectsOfType<TrackableBehaviour>())
            {
                if (t.isActiveAndEnabled)
                {
                    t.SetStatus(found ? Status.TRACKED : Status.NOT_FOUND);
                    count++;
                }
            }
            return count;
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    // Stand-in for Vuforia's ImageTargetBehaviour: the image target; src switches its .enabled (start/stop tracking).
    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }

    // Stand-in for Vuforia's WordAbstractBehaviour, base of src's WordBehaviour.
    public class WordAbstractBehaviour : TrackableBehaviour
    {
    }
}
