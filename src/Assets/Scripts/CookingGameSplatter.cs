/*
 * Makes a splatter effect slide down, fade out and then destroy itself. After a random delay of
 * 0.5 to 5 seconds, progress rises by frame time until it reaches 1. The downward speed grows with
 * progress squared. Alpha stays at its starting value until progress reaches 0.5, then drops
 * linearly; for example, at 0.75 it is half the initial alpha. The colour is read from and written
 * to the first child's "_TintColor" material property.
 */
using UnityEngine;
using System.Collections;

public class CookingGameSplatter : MonoBehaviour {
	void Start () {
        StartCoroutine(Timer());
	}

    private IEnumerator Timer()
    {
        yield return new WaitForSeconds(Random.Range(0.5f, 5f));
        float progress = 0;
        Renderer splatterRenderer = transform.GetChild(0).renderer;
        Color color = splatterRenderer.material.GetColor("_TintColor");
        float initialAlpha = color.a;
        while(progress < 1)
        {
            progress += Time.deltaTime;
            transform.position -= Vector3.up * progress * progress * Time.deltaTime * 0.2f;
            color.a = initialAlpha * Mathf.Clamp01((1 - progress) * 2);
            splatterRenderer.material.SetColor("_TintColor", color);
            yield return null;
        }
        Destroy(gameObject);
    }
}
