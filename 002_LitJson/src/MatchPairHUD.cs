/*
 * Mini-game HUD for the match-pairs puzzle that shows how many pairs remain and applies hints to
 * an object chosen through setNextHintObject.
 */
using UnityEngine;

public class MatchPairHUD : MiniGameHUD
{
	private TextProcessor message;
	
	public Transform flyTarget;

	private MatchPairsObject nextHintObject;
	private bool costsHint = false;

	void Awake()
	{
		message = GetComponentInChildren<TextProcessor>();
	}
	
	public override void OnLoaded()
	{
		if(MatchPairsScene.Instance)
		{
			UpdateMessage();
		}
		else
		{
			message.OnSetText(string.Empty);
		}	
	}
	
	public void UpdateMessage()
	{
		// Any count but one, zero included, uses the numbered template; exactly one uses a fixed
		// phrase localized by OnSetText.
		if(MatchPairsScene.Instance.PairsLeft != 1)
		{
			string newText = LanguageManager.Instance.GetTranslationWithNumber("# Related Pairs To Find.", MatchPairsScene.Instance.PairsLeft);
			message.OnSetTextNoLocalizing(newText);	
		}
		else
		{
			message.OnSetText("1 Related Pair Left!");
		}
	}
	
	public void OnSetMessage(string newMessage)
	{
		message.OnSetText(newMessage);
	}
	
	public void setNextHintObject(MatchPairsObject nextHintObject, bool costsHint) {
		this.nextHintObject = nextHintObject;
		this.costsHint = costsHint;
	}
	
	protected override bool OnHintUsed() 
	{
		bool found = false;
		// With the middle bar hidden, a hint only reveals it and reports failure, so nothing is
		// spent.
		if(HUD.Instance.IsHidingMiddleBar)
		{
			HUD.Instance.ShowMiddleBar(false);
			return false;
		}
		if(nextHintObject != null) {
			// A costed hint spends one and plays the effect; a free one selects the object
			// directly.
			if (costsHint) {
				HUD.Instance.DecHint();
			}
			if (costsHint)
				nextHintObject.PlayHintEffect();
			else
				nextHintObject.SelectObject();
			found = true;
		}
		return found;
	}
}
