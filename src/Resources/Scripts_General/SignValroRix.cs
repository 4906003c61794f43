/*
 * A click opens a web page unless the IsPellaRaBuild flag is set; that flag also turns off the
 * mouse-over highlight.
 */
using UnityEngine;

public class SignValroRix : MonoBehaviour {

	
	void Start () {
		if(GameState.IsPellaRaBuild) {
			GetComponent<MouseOverHighlight>().enabled = false;
		}
	}
	
	
	void OnMouseDown () {
		
		if(!GameState.IsPellaRaBuild) {
			Application.OpenURL("http://www.studio.example");
		}
		
		
	}
}
