/*
 * Keeps this UI object over a named child point of a 3D model. Each frame it maps the point's
 * world position through the model camera into the UI camera's space and flattens local z. It also
 * scales the object by the point's camera distance at Start divided by the current distance. Init
 * or inspector fields must supply both cameras and the point name before Start; otherwise the
 * component disables itself.
 */
using UnityEngine;

public class UIFollowModel : MonoBehaviour {
    public string pointName;
    public Transform model;
    public Camera uiCam;
    public Camera modelCam;
    private float defaultDis;
    private Transform srcPoint;
    private Vector3 lastPos = Vector3.zero;

    void Start()
    {
        if (uiCam && modelCam && !string.IsNullOrEmpty(pointName))
        {
            if (!srcPoint)
            {
                srcPoint = model.Find(pointName);
                // Reference distance: if it is 10 and the point later sits 5 away, scale becomes
                // 2.
                defaultDis = Vector3.Distance(srcPoint.position, modelCam.transform.position);
            }           
        }
        else
        {
            enabled = false;
            Debug.Log("Missing source model or camera reference, please init this component first!");
        }
    }

    void Update()
    {
        // Skips work while the point has not moved; the zero start value forces the first frame's
        // update.
        if (lastPos != Vector3.zero && lastPos == srcPoint.position)
            return;

        float scale = defaultDis / Vector3.Distance(srcPoint.position, modelCam.transform.position);
        transform.position = GameUtility.World2UI(srcPoint.position,modelCam, uiCam);
        // Removes local z so the object stays on the UI plane.
        transform.localPosition -= new Vector3(0,0, transform.localPosition.z);
        transform.localScale = Vector3.one * scale;
        lastPos = srcPoint.position;
    }

    public void Init(Transform model, string pointName, Camera uiCam, Camera modelCam)
    {
        this.model = model;
        this.pointName = pointName;
        this.uiCam = uiCam;
        this.modelCam = modelCam;
    }
}
