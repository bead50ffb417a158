/*
 * Drives the visual side of a dialogue scene: a background that cross-fades between textures or
 * flat colours, two character bubbles, and a panel of choice buttons. Background changes happen in
 * two steps. SetBackground only records the wanted texture or colour, and UpdateBackground later
 * applies it and plays the cross-fade. Choice buttons sit in a list in creation order, and the
 * index-based methods refer to them by that position until DestroyChoiceButtons clears it. Each
 * animation runs through PlayAnim, which expects the target object to have an Animation component
 * holding the named clip.
 */
using System.Collections.Generic;
using pie.Data.Player;
using pie.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DialogueVisual : MonoBehaviour
{
	public enum Side
	{
		Narration,
		Left,
		Right,
	}

	public BackgroundPanner Panner;

	public RawImage BackgroundImage;
	public RawImage BackgroundImageCrossFade;

	public CharacterBubble LeftCharacter;

	public CharacterBubble RightCharacter;

	public GameObject DialogueChoicePanel;

	public GameObject DialogueChoicePrefab;

	public GameObject DialoguePremiumChoicePrefab;
	
	public Animation BackgroundAnimation;

	/// <summary>
	/// Pending background texture; it stays null while a flat colour is selected.
	/// </summary>
	private Texture backgroundTexture;
	public float BackgroundCrossFadeSpeed = 5.0f;
	
	public float DialogueOptionFadeInSpeed = 5.0f;
	public float DialogueOptionFadeOutSpeed = 5.0f;
	public float DialogueOptionFadeInDelay = 0.05f;

	/// <summary>
	/// Pending flat colour; it is fully transparent whenever a texture is chosen instead.
	/// </summary>
	Color backgroundColor = new Color(0, 0, 0, 0);
	
	/// <summary>
	/// The index of a button here is its creation order since the last clear, which is what the idx
	/// parameters refer to.
	/// </summary>
	List<Button> dialogueChoiceButtons = new List<Button>();

	/// <summary>
	/// Returns the view to an empty state, with no choice buttons and both character bubbles
	/// hidden.
	/// </summary>
	public void Reset()
	{
		DestroyChoiceButtons();
		LeftCharacter.Hide();
		RightCharacter.Hide();
	}

	public void UpdateBackground()
	{
		// A change is either a different texture or, when neither side has a texture, a different
		// flat colour.
		if (backgroundTexture != BackgroundImage.texture
			|| (BackgroundImage.texture == null && backgroundTexture == null && BackgroundImage.color != backgroundColor))
		{
			// The old look is copied to the overlay before the main image is overwritten, so the
			// animation can fade from old to new.
			BackgroundImageCrossFade.texture = BackgroundImage.texture;
			BackgroundImageCrossFade.color = BackgroundImageCrossFade.texture != null ? Color.white : BackgroundImage.color;
			BackgroundImage.texture = backgroundTexture;
			BackgroundImage.color = BackgroundImage.texture != null ? Color.white : backgroundColor;
			PlayAnim(BackgroundAnimation.gameObject, "BackgroundCrossFade00", BackgroundCrossFadeSpeed);
            
		}
	}

	public void SetBackground(string background)
	{
		// Strings such as "#FF0000" or "red" become a colour, and anything else is treated as a
		// background resource name. If loading fails, the pending background stays as it was.
		if (ColorUtility.TryParseHtmlString(background, out Color col))
		{
			backgroundColor = col;
			backgroundTexture = null;
		}
		else
		{
			Texture2D loaded = ResourceLoader.LoadBackground(background);
			if (loaded)
			{
				backgroundColor = new Color(0, 0, 0, 0);
				backgroundTexture = loaded;
			}
		}
	}
	
	public GameObject CreateChoiceButton(bool premium, int? premiumCost)
	{
		// The false argument leaves the panel's layout to place the button instead of keeping a
		// world position.
		GameObject choice = Instantiate(premium ? DialoguePremiumChoicePrefab : DialogueChoicePrefab, DialogueChoicePanel.transform, false);

		if (premium)
		{
			TMP_Text text = choice.transform.Find("PremiumImage").GetComponentInChildren<TMP_Text>();
			text.text = premiumCost.ToString();
		}
		
		dialogueChoiceButtons.Add(choice.GetComponent<Button>());

		// The button stays hidden until FadeInChoiceButton reveals it.
		choice.SetActive(false);
		return choice;
	}

	public void SetChoiceButtonText(int idx, string text)
	{
		TMP_Text textComponent = dialogueChoiceButtons[idx].GetComponentInChildren<TMP_Text>();
		textComponent.text = text.Trim();
	}

	public void FadeInChoiceButton(int idx)
	{
		Button choice = dialogueChoiceButtons[idx];
		choice.gameObject.SetActive(true);
		Animation anim = choice.GetComponent<Animation>();
		PlayAnim(anim.gameObject, "FadeInDialogueChoice00", DialogueOptionFadeInSpeed); 
	}

	public void FadeOutChoiceButtons(int chosen)
	{
		// Cleanup waits for the longest scaled clip. A 1 s clip at speed 5 waits 0.2 s.
		float delay = 0.0f;
		for (int i = 0; i < dialogueChoiceButtons.Count; i++)
		{
			Button choice = dialogueChoiceButtons[i];
			string animToPlay = (i == chosen) ? "FadeOutChosenChoice00" : "FadeOutDialogueChoice00";
			PlayAnim(choice.gameObject, animToPlay, DialogueOptionFadeOutSpeed);
			delay = Mathf.Max(delay, GetAnimLength(choice.gameObject, animToPlay, DialogueOptionFadeOutSpeed));
		}

		// Clean up choices when animation finishes
		this.Invoke(nameof(DestroyChoiceButtons), delay);
	}

	public void DestroyChoiceButtons()
	{
		foreach (Button choice in dialogueChoiceButtons)
		{
			Destroy(choice.gameObject);
		}
		dialogueChoiceButtons.Clear();
	}

	public Button GetChoiceButton(int idx)
	{
		return dialogueChoiceButtons[idx]?.GetComponent<Button>();
	}

	public void PlayAnim(GameObject obj, string name, float speed)
	{
		Animation anim = obj.GetComponent<Animation>();
		anim.clip = anim.GetClip(name);
		anim[name].speed = speed;
		anim.Play();
	}

	/// <summary>
	/// Gives real playback time, which is the clip length divided by the speed.
	/// </summary>
	static float GetAnimLength(GameObject obj, string name, float speed)
	{
		Animation anim = obj.GetComponent<Animation>();
		return anim.GetClip(name).length / speed;
	}
}
