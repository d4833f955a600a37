/*
 * Moves the object along a ballistic arc from pointA to pointB in `time` seconds under vertical
 * acceleration g, while growing its scale from 0.5 to 3.
 */
using UnityEngine;

public class TestSpeed : MonoBehaviour
{

    public Transform pointA;
    public Transform pointB;

    public float time = 3f; //当前轨迹运行的时间
    public float g = -10f;
    Vector3 speed;
    Vector3 Gravity;
    float dTime;
    // Use this for initialization
    void Start()
    {
        transform.position = pointA.position;
        // The vertical speed is chosen so that dy = vy·t + ½·g·t² lands on pointB; for example,
        // with dy = 0, time = 3 and g = -10, vy = 15, and 15·3 − 5·9 = 0.
        speed = new Vector3((pointB.position.x - pointA.position.x) / time, (pointB.position.y - pointA.position.y) / time - 0.5f * g * time, (pointB.position.z - pointA.position.z) / time);
        Gravity = Vector3.zero;
        // Starting at -deltaTime makes the first Update's increment bring elapsed time to about
        // zero.
        dTime = -Time.deltaTime;
    }

    // Update is called once per frame
    void Update()
    {
        Gravity.y = g * (dTime += Time.deltaTime);
        transform.Translate(speed * Time.deltaTime, Space.World);
        transform.Translate(Gravity * Time.deltaTime, Space.World);
        transform.localScale = Vector3.Lerp(0.5f * Vector3.one, 3f * Vector3.one, Mathf.Clamp01(dTime / time));
        // Snaps to pointB once time has run out or the object is falling below pointB's height,
        // and keeps snapping on every frame after that.
        if (dTime > time || (transform.position.y < pointB.position.y && speed.y + Gravity.y < 0))
        {
            transform.position = pointB.position;
        }
    }
}
