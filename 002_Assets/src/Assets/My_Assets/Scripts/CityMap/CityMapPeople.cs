/*
 * Adds nothing to CityMapObject and inherits all of its behavior unchanged.
 */
using Holoville.HOTween.Core;
using UnityEngine;
using Holoville.HOTween.Path;
using Holoville.HOTween;

public class CityMapPeople : CityMapObject
{
}
