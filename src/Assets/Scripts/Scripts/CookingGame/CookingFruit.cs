/*
 * Drives one thrown fruit: it adds extra gravity each physics step and removes itself when it hits
 * the border, reporting a miss to CookingGame, or when it enters the pot trigger. It is cut when
 * the cursor passes over it fast enough while cutting. Cutting frees the tagged slices under its
 * first child as independent rigidbodies, triggers the slice effects and destroys the whole fruit.
 */
using UnityEngine;

public class CookingFruit : MonoBehaviour {
	public CookingGame.FruitType FruitType;
	
	private CookingGameControls Controls;
	public float GravityModifier = 1.0f;
	// Use this for initialization
	void Start () {
		// Needs an object named Controls in the scene; OnMouseOver and Cut use this reference.
		Controls = GameObject.Find("Controls").GetComponent<CookingGameControls>();
	}
	
	void FixedUpdate () {
		// The added force grows with the square of GravityModifier: a modifier of 2 adds four
		// times the gravity force.
		rigidbody.AddForce(Physics.gravity * rigidbody.mass * GravityModifier * GravityModifier);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.tag == "CookingGameBorder")
		{
			GameObject.Find("CookingGame").GetComponent<CookingGame>().OnWholeFruitMissed(FruitType);
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.name == "PotTrigger")
		{
			Destroy(gameObject);
		}
	}
	
	void OnMouseOver()
	{
        	if(Controls.IsCutting())
        	{
			if(Controls.GetVelocity().magnitude > 0.1f)
			{
				Cut();
			}
		}
	}
	
	void Cut()
	{
		for(int i = 0; i < transform.GetChild(0).GetChildCount(); i++)
		{
			Transform child = transform.GetChild(0).GetChild(i);
			if(child.tag == "CookingGameSlice")
			{
				// The side and direction are read before unparenting, because afterwards
				// localPosition holds world coordinates.
				float sign = child.localPosition.x;
				Vector3 normalized = child.localPosition;
				normalized.Normalize();						
				child.parent = null;
				child.renderer.enabled = true;
				child.collider.enabled = true;
			
				// Register as rigid
				Rigidbody body = child.gameObject.AddComponent<Rigidbody>();
				body.AddForce(this.rigidbody.velocity * 0.3f, ForceMode.Impulse);
				body.AddForce(Controls.GetVelocity() * 4.0f, ForceMode.Impulse);
				body.AddForce(-normalized * 0.2f, ForceMode.Impulse);
				
				// The z spin is the product of the slice's side and the cursor's vertical
				// direction: a slice on the right cut with a downward motion gets -4.
				body.AddTorque(Random.Range(0.0f, 0.5f), Random.Range(0.0f, 0.5f), Mathf.Sign(sign) * 4.0f * Mathf.Sign(Controls.GetVelocity().y));
				
				// Unparenting removes the child from the list and shifts the next one into index
				// i, so i steps back to avoid skipping it.
				i--;
				
			}	
		}
		GameObject.Find("CookingGame").GetComponent<CookingEffects>().OnSlice(transform.position, Controls.GetVelocity(), FruitType);
		Destroy(gameObject);
	}
}
