/*
 * TeamEventObject shows an event marker and a completion mark. Reset restyles the marker from a
 * template sprite and hides the mark, and FinishEvent shows the mark only if that Reset had an
 * event. TeamEventTypeRecorder just holds four sprite references.
 */
using UnityEngine;

public class TeamEventObject : MonoBehaviour
{
    public UISprite objectSprite;
    public UISprite doneSprite;

    bool mHasEvent = false;

    public void Reset(bool hasEvent, UISprite sprite)
    {
        this.mHasEvent = hasEvent;

        this.doneSprite.gameObject.SetActive(false);
        this.objectSprite.gameObject.SetActive(hasEvent);

        // With a null template the marker keeps its previous sprite name and size.
        if (sprite != null)
        {
            this.objectSprite.spriteName = sprite.spriteName;
            this.objectSprite.width = sprite.width;
            this.objectSprite.height = sprite.height;
        }
    }

    public void FinishEvent()
    {
        // The mark stays hidden when the last Reset passed hasEvent false.
        this.doneSprite.gameObject.SetActive(true && mHasEvent);
    }
}

public class TeamEventTypeRecorder : MonoBehaviour
{
    public UISprite armySprite;
    public UISprite civilianSprite;
    public UISprite packageSprite;
    public UISprite robberSprite;
}
