/*
 * Copies the inspector values flareSize and flareBrightness into the first element of a ProFlare
 * every frame, so animating those fields drives the flare.
 */
using UnityEngine;
using Holoville.HOTween;

public class ButtonFlashVFX : MonoBehaviour {

    public ProFlare flare;
    public Vector2 flareSize;
    public float flareBrightness;

    ProFlareElement flareElement;

    Tweener mTweener1;
    Tweener mTweener2;

    void Start()
    {
        Init();
    }

    void Init()
    {
        flareElement = flare.Elements[0];
    }
	
	// Update is called once per frame
	void Update () {

        flareElement.size = flareSize;

        flare.GlobalBrightness = flareBrightness;
        // The alpha of the tint follows the brightness as well.
        flare.GlobalTintColor = new Vector4(1f, 1f, 1f, flareBrightness);
	}
}
