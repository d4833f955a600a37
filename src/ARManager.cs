/*
 * Controls an AR camera rig as a scene singleton. It switches the AR camera object on and off,
 * starts and stops image-target tracking and the device camera, and chooses between the gyro and
 * the smoothed camera controller. It converts points between screen and world space through the AR
 * camera, and hands a food object to the drop window. Awake publishes the instance for other
 * scripts. The object passed to DropObj is kept so that StopDeviceCamera can destroy it.
 */
using UnityEngine;
using Vuforia;
using System;
using UnityStandardAssets.ImageEffects;

public class ARManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so it is null until an ARManager has awoken.
	/// </summary>
	public static ARManager instance;
	public GameObject arcameraObj;
	public Camera arcam;
	public GameObject imageTarget;
	public GameObject target;
    public Transform feedPosition;

	private GameObject dropObj;

	[HideInInspector]
	public bool isInit;

	void Awake() {
		instance = this;

    }

	#region 初始化、开始、停止
	/// <summary>
	/// 初始化AR
	/// </summary>
    public void InitAR() {
        // isInit is never reset, so calling InitAR again after StopAR does not reactivate
        // arcameraObj; it only resets the controllers.
        if (!isInit) {
            arcameraObj.SetActive(true);
            isInit = true;
        }
		// Runs on every call, so InitAR always leaves SmoothCamera enabled and GyroController
		// disabled.
		UseGyroController (false);

    }

	/// <summary>
	/// 停止AR
	/// </summary>
    public void StopAR() {
        arcameraObj.SetActive(false);
    }


	/// <summary>
	/// 开始跟踪
	/// </summary>
	public void StartTrack()
	{
        Debug.Log("StartTrack");
		imageTarget.GetComponent<ImageTargetBehaviour>().enabled = true;
	}


	public void StartPetCollider() {
		// Only the first MeshCollider found under target is toggled.
		target.GetComponentInChildren<MeshCollider> ().enabled = true;
	}
	public void StopPetCollider() {
		target.GetComponentInChildren<MeshCollider> ().enabled = false;
	}
	/// <summary>
	/// 停止跟踪
	/// </summary>
	public void StopTrack()
	{
       Debug.Log("StopTrack");
		imageTarget.GetComponent<ImageTargetBehaviour>().enabled = false;
	}

	public void StartDeviceCamera()
	{
        // Passing true lets GetComponentInChildren find the camera even when its GameObject is
        // inactive.
        arcameraObj.GetComponentInChildren<Camera>(true).enabled = true;
        if (CameraDevice.Instance != null)
            CameraDevice.Instance.Start();
		DigitalEyewearBehaviour.Instance.enabled = true;
		UIManager.GetInstance ().waterMarkMask.SetActive (true);
    }

	public void StopDeviceCamera()
	{
        if (CameraDevice.Instance != null)
            CameraDevice.Instance.Stop();
        arcameraObj.GetComponentInChildren<Camera>(true).enabled = false;
		// Clearing the field after destroying it means a second stop does not destroy the same
		// object again.
		if (dropObj != null) {
			Destroy (dropObj);
			dropObj = null;
		}
		DigitalEyewearBehaviour.Instance.enabled = false;
		UIManager.GetInstance ().waterMarkMask.SetActive (false);
    }
	#endregion

	#region 陀螺仪和关闭陀螺仪
	/// <summary>
	/// 使用陀螺或感应控制
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void UseGyroController(bool value = false)
	{
		// The two controllers stay mutually exclusive: true enables only GyroController, false
		// enables only SmoothCamera.
		arcameraObj.GetComponent<GyroController>().enabled = value;
		arcameraObj.GetComponent<SmoothCamera>().enabled = !value;
	}
	#endregion

	#region 空间转换
	/// <summary>
	/// AR空间屏幕坐标转化为世界坐标
	/// </summary>
	/// <returns>The screen position to world.</returns>
	/// <param name="point">Point.</param>
	public Vector3 ARScreenPointToWorld(Vector3 point) {
		// Unity reads point.z as the distance from the camera, so a z of 0 returns the camera's
		// own position.
		return arcam.ScreenToWorldPoint (point);
	}
	/// <summary>
	/// AR空间世界坐标转化为屏幕坐标
	/// </summary>
	/// <returns>The world position to screen.</returns>
	/// <param name="point">Point.</param>
	public Vector3 ARWorldPointToScreen(Vector3 point) {
		return arcam.WorldToScreenPoint (point);
	}
	#endregion


	public void DropObj(Food food,Action targetLostHandle = null,Action onEatFinish = null,Action onDropOut = null) {
		// Remembered so that StopDeviceCamera can destroy it.
		dropObj = food.gameObject;
        Debug.Log(dropObj.layer);
        food.DropReset ();
		food.CancelOutline ();
        // The window receives a six-element array in a fixed order: feed position, food, target
        // position, then the three callbacks, and must read them by the same indices.
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Drop, new ShowWindowData(new object[] { feedPosition.position, food, imageTarget.transform.position, targetLostHandle,onEatFinish,onDropOut }));
    }
}
