/*
 * Animates a mesh as a wave: Start saves the mesh's vertices once, and every frame Update raises
 * each saved vertex's y by a time-driven sine of its position, then writes the result back and
 * recomputes normals.
 */
using UnityEngine;

public class FlowMesh : MonoBehaviour
{
	Vector3[] baseHeight;
	[SerializeField]
	float scale = 10.0f;

	public float speed = 1.0f;
	Vector3[] vertices;
	bool useOriginal = false;
	Mesh mesh;

	// Use this for initialization
	void Start ()
	{
		mesh = GetComponent<MeshFilter> ().mesh;
		baseHeight = mesh.vertices;
		vertices = new Vector3[baseHeight.Length];;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		for (int i = 0; i < vertices.Length; i++) {	
			// Starting from the saved copy rather than last frame's result keeps the offsets from
			// piling up.
			Vector3 vertex = baseHeight [i];
			if (useOriginal)
				vertex.y += Mathf.Sin (Time.time * speed + baseHeight [i].x + baseHeight [i].y + baseHeight [i].z) * scale;
			else
				vertex.y += Mathf.Sin (Time.time * speed + baseHeight [i].x + baseHeight [i].y) * (scale * 0.5f)+Mathf.Sin (Time.time * speed + baseHeight [i].z + baseHeight [i].y) * (scale * 0.5f);
			vertices [i] = vertex;
		}
		mesh.vertices = vertices;
		mesh.RecalculateNormals ();

	}
}
