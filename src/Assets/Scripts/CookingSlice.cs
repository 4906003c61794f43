/*
 * A cut piece that is destroyed when it hits a collider tagged "CookingGameBorder". When it enters
 * the trigger named "PotTrigger", it reports its FruitType to the game through OnFruitCached and
 * is then destroyed.
 */
using UnityEngine;

public class CookingSlice : MonoBehaviour {

    public CookingGame.FruitType FruitType;

    private CookingGame Game;

	void Start () {
        Game = GameObject.Find("CookingGame").GetComponent<CookingGame>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.tag == "CookingGameBorder")
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.name == "PotTrigger")
        {
            Game.OnFruitCached(FruitType);
            Destroy(gameObject);
        }
    }
}
