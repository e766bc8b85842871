// Stand-in for the ProFlares lens-flare plug-in (ProFlare, ProFlareElement, ProFlareBatch): they keep what is set and draw nothing.
using System.Collections.Generic;
using UnityEngine;

// A flare: its elements and the brightness and tint over all of them.
public class ProFlare : MonoBehaviour
{
	public List<ProFlareElement> Elements = new List<ProFlareElement>();
	public float GlobalBrightness = 1f;
	public Color GlobalTintColor = Color.white;
}

// One image of a flare.
public class ProFlareElement
{
	public Vector2 size = Vector2.one;
	public Vector3 Anamorphic;
}

// Draws the flares seen by the game camera, through the flare camera.
public class ProFlareBatch : MonoBehaviour
{
	public Camera GameCamera;
	public Camera FlareCamera;
}
