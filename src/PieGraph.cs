/*
 * Builds a mesh holding a center vertex plus pointNumber vertices evenly spaced on a circle of the
 * given radius, and marks each vertex with a gizmo sphere in the editor. Generate runs from Start
 * and rebuilds the mesh on each call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (RectTransform))]
public   class PieGraph : MonoBehaviour {

    public float radius;
	private Mesh mesh;
    [SerializeField]
	private Vector3[] vertices;
	public int pointNumber = 8;

    public float[] partitions;
    private Vector3 center;

    // Initialize
    void Start () {
        Generate ();
    }

    public void Generate () {

        // Generate a mesh
        GetComponent<MeshFilter>().mesh = mesh = new Mesh();
        mesh.name = "Procedural Grid";

        vertices = new Vector3[pointNumber + 1];
        vertices[0] = new Vector3(center.x, center.y);
        for (int i = 1; i <= pointNumber; i++) {
            // Vertex i sits at angle 2π(i-1)/pointNumber from +x: with 8 points, vertex 3 is at
            // 90°, that is at (0, radius).
            vertices[i] = new Vector3(radius * Mathf.Cos(Mathf.PI * 2 * (i-1) / pointNumber),
                    radius * Mathf.Sin(Mathf.PI * 2 * (i-1) / pointNumber));
			Debug.Log (i);
        }
        mesh.vertices = vertices;
    }

    private void OnDrawGizmos()
    {
        if (vertices == null) {
            return;
        }
        Gizmos.color = Color.black;
        for (int i = 0; i < vertices.Length; i++) {
            // Spheres are drawn at the raw vertex coordinates, without applying the object's
            // transform.
            Gizmos.DrawSphere(vertices[i], 0.1f);
        }
    }

}
