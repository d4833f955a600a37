/*
 * Fades the first material's _Alpha from about 1 to about 0 over roughly one second after Start.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour {

    float tempTime;
    MeshRenderer renderer;

    void Start () {
        tempTime = 0;
        renderer = this.gameObject.GetComponent<MeshRenderer>();
    }
    
    void Update () {

        if (tempTime < 1)
        {
            tempTime += Time.deltaTime;
        }
        // Once alpha reaches zero or below, it is no longer written.
        if (renderer.materials[0].GetFloat("_Alpha") > 0)
        { 
            renderer.materials[0].SetFloat("_Alpha",1-tempTime);
        }

	}
}
