using UnityEngine;
using System.Collections.Generic;

// The chimney smoke of the city: a smoke particle plays at each smoke point whose city appearance is shown.
public class SmokeVFX : MonoBehaviour
{
    // Every smoke point of every city appearance
    public List<Transform> smokePointList = new List<Transform>();
    // The smoke particles, one for each point in use
    public List<ParticleSystem> smokeParticleList = new List<ParticleSystem>();

    private List<Transform> mActivePointList = new List<Transform>();

    // Finds the points that are shown now and moves the smoke there.
    public void RenewActivePointList()
    {
        mActivePointList.Clear();
        for (int i = 0; i < smokePointList.Count; i++)
        {
            if (smokePointList[i] != null && smokePointList[i].gameObject.activeInHierarchy)
            {
                mActivePointList.Add(smokePointList[i]);
            }
        }

        for (int i = 0; i < smokeParticleList.Count; i++)
        {
            ParticleSystem particle = smokeParticleList[i];
            if (i < mActivePointList.Count)
            {
                particle.transform.position = mActivePointList[i].position;
                particle.gameObject.SetActive(true);
                particle.Play();
            }
            else
            {
                particle.Stop();
                particle.gameObject.SetActive(false);
            }
        }
    }
}
