/*
 * Shows or hides this object's content as a Vuforia trackable is found or lost, and reports each
 * change through the facade. Start finds a TrackableBehaviour on the same object and registers
 * this handler with it, so state callbacks arrive only after mTrackableBehaviour is set. Each new
 * status is sorted into found or lost, and the matching private method switches every Renderer,
 * Collider and WireframeBehaviour under this object, logs the trackable name and sends
 * AR_TARGET_FOUND or AR_TARGET_LOST.
 */
using UnityEngine;
using Vuforia;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// 
    /// Changes made to this file could be overwritten when upgrading the Vuforia version. 
    /// When implementing custom event handler behavior, consider inheriting from this class instead.
    /// </summary>
    public class WireframeTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        #region PRIVATE_MEMBER_VARIABLES

        private TrackableBehaviour mTrackableBehaviour;

        #endregion // PRIVATE_MEMBER_VARIABLES

        
        
        #region UNTIY_MONOBEHAVIOUR_METHODS
        
        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // Without a TrackableBehaviour nothing is registered, so no tracking callbacks reach
            // this component and its content keeps whatever state the scene gave it.
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }
        #endregion // UNTIY_MONOBEHAVIOUR_METHODS
        
        
        
        #region PUBLIC_METHODS
        
        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged( TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            // Only DETECTED and TRACKED count as found; any other new status takes the lost path,
            // and previousStatus plays no part.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED )
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS

        //当识别到图片
        private void OnTrackingFound()
        {
            // Passing true includes components on inactive children, and the search also covers
            // this object itself, so nothing under it stays visible or clickable.
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);

            // Enable rendering:
            foreach (var component in rendererComponents)
                component.enabled = true;

            // Enable colliders:
            foreach (var component in colliderComponents)
                component.enabled = true;

            // Enable wireframes:
            foreach (var component in wireframeComponents)
                component.enabled = true;
            
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
            // Sent on every found status change, so a change from DETECTED to TRACKED sends it a
            // second time.
            Facade.Instance.SendMessageCommand(NotiConst.AR_TARGET_FOUND);
        }


        //当识别的图片丢失
        private void OnTrackingLost()
        {
            var rendererComponents = GetComponentsInChildren<Renderer>(true);
            var colliderComponents = GetComponentsInChildren<Collider>(true);
            var wireframeComponents = GetComponentsInChildren<WireframeBehaviour>(true);

            // Disable rendering:
            foreach (var component in rendererComponents)
                component.enabled = false;

            // Disable colliders:
            foreach (var component in colliderComponents)
                component.enabled = false;

            // Disable wireframes:
            foreach (var component in wireframeComponents)
                component.enabled = false;
            
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            // Sent on every change to a status other than DETECTED or TRACKED, even between two
            // such statuses.
            Facade.Instance.SendMessageCommand(NotiConst.AR_TARGET_LOST);
        }

        #endregion // PRIVATE_METHODS
    }
}
