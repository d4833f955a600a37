using UnityEngine;

public class BubbleGun : MonoBehaviour 
{

    // Use this for initialization
    void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}

    /// <summary>
    /// Logs only the clicked object's name; it fires nothing.
    /// </summary>
    void OnClickHandler(GameObject o)
    {
        Debug.Log("click" + o.name);
    }
}
