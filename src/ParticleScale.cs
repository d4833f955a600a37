/*
 * Rescales a particle effect once in Awake. It records each child system's start size, plus length
 * and velocity scales when a renderer is present. It then sets the object's uniform localScale to
 * ScaleSize, multiplies enabled shape radii and start speeds by ScaleSize, and sets the recorded
 * sizes times localScale.magnitude.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleScale : MonoBehaviour
{
    public float ScaleSize = 1f;

    /// <summary>
    /// One entry per system plus two more for each system with a renderer, stored in the order the
    /// second loop reads them back through count.
    /// </summary>
    List<float> initialSizes = new List<float>();

    void Awake()
    {
        ParticleSystem[] systems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var system in systems)
        {
            initialSizes.Add(system.startSize);

            ParticleSystemRenderer pRenderer = system.GetComponent<ParticleSystemRenderer>();
            if (pRenderer)
            {
                initialSizes.Add(pRenderer.lengthScale);
                initialSizes.Add(pRenderer.velocityScale);
            }
        }

        this.gameObject.transform.localScale = new Vector3(ScaleSize, ScaleSize, ScaleSize);

        int count = 0;
        // Must make the same GetComponent checks in the same order as the first loop, or count
        // reads the wrong entry. With ScaleSize 2 the magnitude is 3.464, so startSize 0.5 becomes
        // 1.732 and startSpeed doubles.
        foreach (var system in systems)
        {
            ParticleSystem.ShapeModule module = system.shape;
            if (module.enabled)
            {
                module.radius *= ScaleSize;
            }

            // localScale.magnitude is ScaleSize·√3, so ScaleSize 1 gives sizes ×1.732; startSpeed
            // scales with ScaleSize alone.
            system.startSize = initialSizes[count++] * this.gameObject.transform.localScale.magnitude;
            system.startSpeed *= ScaleSize;

            ParticleSystemRenderer pRenderer = system.GetComponent<ParticleSystemRenderer>();
            if (pRenderer)
            {
                pRenderer.lengthScale = initialSizes[count++] * this.gameObject.transform.localScale.magnitude;
                pRenderer.velocityScale = initialSizes[count++] * this.gameObject.transform.localScale.magnitude;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
    }
}
