/*
 * Waters the soil tiles around a sprinkler while it stands on the ground. When it is dropped, it
 * turns its particle effects on and collects nearby terrain soils into a list, limited by a radius
 * that depends on Level. When it is picked up, it turns the effects off and empties the list.
 * Every frame, Update adds humidity to each listed soil.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sprinkler : MonoBehaviour
{
    /// <summary>
    /// Only the value 2 widens the reach; any other value acts like 1, both for the offsets tried
    /// and for the distance limit.
    /// </summary>
    public int Level = 1;

    private ParticleSystem Particles;
    private ParticleSystem ParticleDrops;
    private List<Soil> Soils = new List<Soil>();

    void Awake()
    {
        Particles = transform.Find("Particle System").GetComponent<ParticleSystem>();
        // The drop effect is the first child of the "Particle System" child, so both effects are
        // switched together.
        ParticleDrops = Particles.transform.GetChild(0).GetComponent<ParticleSystem>();
    }

	void Update ()
    {
        foreach (Soil soil in Soils)
        {
            // For example, deltaTime 0.02 with a global modifier of 0.5 gives 0.02 × 0.501 =
            // 0.01002, and a plant modifier of 2 doubles that to 0.02004.
            float delta = GameState.deltaTime * (GameState.HumdidityLossModifier + 0.001f);

            if (soil.GetPlant() != null && soil.GetPlant().GetComponent<NormalPlant>() != null)
            {
                NormalPlantData data = soil.GetPlant().GetComponent<NormalPlantData>();
                delta *= data.HumidityLossModifier;
            }

            soil.AddHumidity(delta);
        }
    }

    public void OnPickedUp(BaseCharacter owner)
    {
        Particles.enableEmission = false;
        ParticleDrops.enableEmission = false;
        Soils.Clear();
    }

    public void OnDropped()
    {
        Particles.enableEmission = true;
        ParticleDrops.enableEmission = true;
        AddSurroundingSoils();
    }

    /// <summary>
    /// Tries the eight tiles one step away. At level 2 it also tries twelve tiles two steps out
    /// along each side; corners two steps away, such as (2,2), are not tried.
    /// </summary>
    private void AddSurroundingSoils()
    {
        // Add all adjecent soils
        AddSoil(transform.position + new Vector3(1, 0, 1));
        AddSoil(transform.position + new Vector3(0, 0, 1));
        AddSoil(transform.position + new Vector3(-1, 0, 1));
        AddSoil(transform.position + new Vector3(-1, 0, 0));
        AddSoil(transform.position + new Vector3(-1, 0, -1));
        AddSoil(transform.position + new Vector3(0, 0, -1));
        AddSoil(transform.position + new Vector3(1, 0, -1));
        AddSoil(transform.position + new Vector3(1, 0, 0));

        // Add the fields two steps away on each side if level is 2
        if (Level == 2)
        {
            AddSoil(transform.position + new Vector3(1, 0, 2));
            AddSoil(transform.position + new Vector3(0, 0, 2));
            AddSoil(transform.position + new Vector3(-1, 0, 2));
            AddSoil(transform.position + new Vector3(1, 0, -2));
            AddSoil(transform.position + new Vector3(0, 0, -2));
            AddSoil(transform.position + new Vector3(-1, 0, -2));

            AddSoil(transform.position + new Vector3(2, 0, 1));
            AddSoil(transform.position + new Vector3(2, 0, 0));
            AddSoil(transform.position + new Vector3(2, 0, -1));
            AddSoil(transform.position + new Vector3(-2, 0, 1));
            AddSoil(transform.position + new Vector3(-2, 0, 0));
            AddSoil(transform.position + new Vector3(-2, 0, -1));
        }
    }

    private void AddSoil(Vector3 position)
    {
        if (Control.GetTerrain().HasSoil(position))
        {
            AddSoil(Control.GetTerrain().GetSoil(position));
        }
    }

    public void AddSoil(Soil soil)
    {
        // The limit lets in every tile the offsets reach. A diagonal neighbour is about 1.41 away,
        // under 1.6, and at level 2 a tile at (2,1) is about 2.24 away, under 2.6. The distance is
        // measured in 3D, so a height gap counts too.
        float maxDistance = 1.6f;
        if (Level == 2)
        {
            maxDistance = 2.6f;
        }

        if (Vector3.Distance(soil.transform.position, transform.position) > maxDistance)
        {
            return;
        }

        if (Soils.Contains(soil))
        {
            return;
        }

        Soils.Add(soil);
    }

    public void RemoveSoil(Soil soil)
    {
        if (Soils.Contains(soil))
        {
            Soils.Remove(soil);
        }
    }
}
