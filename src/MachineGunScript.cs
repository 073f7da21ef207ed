/*
 * Placeholder component whose Start and Update methods contain no code.
 */
using UnityEngine;

public class MachineGunScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
