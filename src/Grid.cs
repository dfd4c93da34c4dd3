/*
 * Draws a white grid of width by height cells in the editor, centred on integer coordinates.
 */
using UnityEngine;

public class Grid : MonoBehaviour {

	public int width;
	public int height;

    void OnDrawGizmos() {
        Gizmos.color = Color.white;
        for (int i = 0; i < width + 1; i++) {
            // The -0.5 offset puts grid lines at cell edges, behind objects at z 100.
            Gizmos.DrawLine (new Vector3 (i - 0.5f, -0.5f, 100), new Vector3 (i - 0.5f, height - 0.5f, 100));
        }
        for (int i = 0; i < height + 1; i++) {
            Gizmos.DrawLine (new Vector3 (-0.5f, i - 0.5f, 100), new Vector3 (width - 0.5f, i - 0.5f, 100));
        }
    }
}
