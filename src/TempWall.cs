using UnityEngine;

/// <summary>
/// Empty component; any effect comes only from its presence on a GameObject.
/// </summary>
public class TempWall : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
