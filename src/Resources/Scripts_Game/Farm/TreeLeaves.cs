using UnityEngine;

public class TreeLeaves : MonoBehaviour {
	
	private Vector3 StartScale;
	private float Randomizer;
	
	void Start () {	
		StartScale = transform.localScale;
		Randomizer = Random.Range(0f, 360f);
		LookAtCamera();
	}
	
	/* Rotiert die Plane auf die Kameraposition
	 */
	public void LookAtCamera() {
		transform.LookAt(transform.position - Control.GetMainCamera().transform.forward); // billboard effect: look in *opposite* camera forward dir
	}
	
	void Update () {
		float factor = 1 + Mathf.Sin((Time.realtimeSinceStartup+Randomizer)*1.2f) *0.08f;
		transform.localScale = StartScale * (factor);
	}
}
