/*
 * Component that holds an array of HOPath segments; its Start and Update do nothing.
 */
using Holoville.HOTween.Core;
using UnityEngine;
using Holoville.HOTween.Path;
using Holoville.HOTween;

public class CityMapPath : MonoBehaviour
{
    public HOPath[] paths;

    private void Start()
    {
    }
    private void Update()
    {
    }
}
