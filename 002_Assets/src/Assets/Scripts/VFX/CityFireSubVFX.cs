/*
 * Holds inspector references to a particle system and its render-queue component.
 */
using UnityEngine;

public class CityFireSubVFX :MonoBehaviour {

    public ParticleSystem  particle;
    public NGUISetRenderQueue setRenderQueue;

}
