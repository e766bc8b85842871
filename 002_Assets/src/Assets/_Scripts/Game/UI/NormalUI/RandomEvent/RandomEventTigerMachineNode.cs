/*
 * A reel node whose NodeSpriteName setter swaps the sprite and resizes it to that sprite's native
 * size.
 */
using UnityEngine;

public class RandomEventTigerMachineNode : MonoBehaviour
{
    public UISprite nodeSprite;

    public string NodeSpriteName
    {
        get { return nodeSprite.spriteName; }
        set
        {
            nodeSprite.spriteName = value;
            nodeSprite.MakePixelPerfect();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
