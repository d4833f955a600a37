using UnityEngine;

public class LookAtTest : MonoBehaviour
{
    public GameObject target;

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Requires target to be set. Each frame the object faces the target, then moves 2 units
        // per second along its own forward axis.
        transform.LookAt(target.transform);
        transform.Translate(Vector3.forward * Time.deltaTime * 2 ,Space.Self);
    }
}
