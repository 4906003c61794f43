/*
 * When dropped, replaces the hand-held fence pole with a grid-snapped Fence prefab, initialises it
 * with OnCreate and destroys the pole.
 */
using System.Xml.Serialization;
using UnityEngine;

public class FencePoleHandHeld : MonoBehaviour {

	void OnDropped()
	{
		DebugUtil.Log(DebugType.Default);

		GameObject fence = (GameObject)Instantiate(Control.GetPrefabManager().Fence, Helper.GetGridPosition(transform.position), Quaternion.Euler(-90, 0, 0));


		fence.GetComponent<Fence>().OnCreate();


		Destroy(this.gameObject);
	}
}
