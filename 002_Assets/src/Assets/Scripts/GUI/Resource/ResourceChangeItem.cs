/*
 * Plays a floating notice for a resource gain or loss. Each time the object is enabled it snaps to
 * its parent's origin and scales in from double size while fading in. It then drifts up 200 units
 * while fading out and finally deactivates itself, ready for the next enable.
 */
using UnityEngine;

public class ResourceChangeItem : MonoBehaviour {
	public UISprite resourceSprite;
	public UILabel changeNumberLabel;
	public UILabel nameLabel;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable(){
		transform.localPosition = Vector3.zero;
		
		TweenScale scaleAnim = TweenScale.Begin(gameObject, 0.5f, Vector3.one);
		scaleAnim.from = Vector3.one * 2f;
		scaleAnim.method= UITweener.Method.EaseOutBack;
		
		TweenAlphaAddon alphaAnim = TweenAlphaAddon.Begin(gameObject, 0.3f, 1f);
		alphaAnim.delay = 0f;
		alphaAnim.from = 0f;
		// The true flag registers the callback as one-shot, so repeated enables do not pile up
		// finish handlers.
		EventDelegate.Add(alphaAnim.onFinished, AlphaAnimShowFinish, true);
	}
	
	void AlphaAnimShowFinish(){
		TweenPosition.Begin(gameObject, 1.5f, new Vector3(0f, 200f,0f)).delay = 0.1f;
		
		TweenAlphaAddon alphaAnim = TweenAlphaAddon.Begin(gameObject, 1.5f, 0f);
		alphaAnim.delay = 0.1f;
		EventDelegate.Add(alphaAnim.onFinished, AlphaAnimHideFinish, true);
	}
	
	void AlphaAnimHideFinish(){
		gameObject.SetActive(false);
	}
	
	public void SetChangeData(Resource resource, int changeNumber){
		resourceSprite.spriteName = resource.SpriteNameText;
		resourceSprite.MakePixelPerfect();
		// The format always shows a sign: 5 becomes +5, -3 stays -3, and 0 prints as +0.
		changeNumberLabel.text = changeNumber.ToString("+0;-0");
		nameLabel.text = resource.NameText;
	}
}
