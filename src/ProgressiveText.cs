/*
 * Types a TextMeshPro string out one character at a time, stepping over rich-text tags as single
 * units and closing any tags still open so the partial text renders. Setting GoalText restarts the
 * reveal. SkipToEnd switches to the faster rate until that line finishes, and OnLineFinished fires
 * once, on the frame the last character appears.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class ProgressiveText : MonoBehaviour
{
	public delegate void OnLineFinishedFn();

	public OnLineFinishedFn OnLineFinished;

	public float CharactersPerSecond = 5f;
	public float CharactersPerSecondSkip = 15f;

	TMP_Text textElement;
	Stack<string> openHtmlTags = new Stack<string>();

	string goalText;
	int currentCharacter;
	float timeToNext;
	bool skipping;
	
	public string GoalText
	{
		get { return goalText; }
		set
		{
			goalText = value;
			openHtmlTags.Clear();
			currentCharacter = 0;
			timeToNext = 0f;
			skipping = false;
		}
	}

	public bool InProgress
	{
		get { return currentCharacter < goalText.Length; }
	}

	public void SkipToEnd()
	{
		skipping = true;
	}

	void Start()
	{
		textElement = GetComponent<TMP_Text>();
	}

	void Update()
	{
		if (goalText == null)
		{
			return;
		}

		bool prevInProgress = InProgress;

		// This is a time budget. Starting from zero, a 0.5 s frame at 5 characters per second
		// reveals three characters and leaves 0.1 s.
		timeToNext -= Time.deltaTime;
		while (timeToNext <= 0f && InProgress)
		{
			float charactersPerSecond = skipping ? CharactersPerSecondSkip : CharactersPerSecond;
			timeToNext += 1f / charactersPerSecond;

			GoToNextCharacter();
		}

		textElement.text = GoalText.Substring(0, currentCharacter);
		if (openHtmlTags.Count > 0)
		{
			// Add closing tags in case we are displaying only a part of the text
			foreach (string tag in openHtmlTags)
			{
				// The stack yields the innermost tag first, so "<b><i>ab" cut after "a" gets
				// "</i></b>".
				textElement.text += $"</{tag}>";
			}
		}
		
		if (!InProgress)
		{
			skipping = false;
		}

		// Comparing with the state from before this frame's advance makes the callback fire once
		// per line.
		if (!InProgress && prevInProgress)
		{
			OnLineFinished();
		}
	}

	void GoToNextCharacter()
	{
		if (goalText[currentCharacter] == '<')
		{
			while (currentCharacter < goalText.Length && goalText[currentCharacter] == '<')
			{
				int i = currentCharacter + 1;
				string tag = string.Empty;
				bool isClosing = false;
				for (; i < goalText.Length && goalText[i] != '>'; i++)
				{
					if (goalText[i] == '/')
					{
						isClosing = true;
					}
					else
					{
						tag += goalText[i];
					}
				}

				// A '<' with no '>' after it is plain text.
				if (i == goalText.Length)
				{
					currentCharacter++;
					return;
				}

				// A self-closing tag such as "<br/>" neither opens nor closes a span.
				bool isSelfClosing = goalText[i - 1] == '/';
				if (tag.Length > 0 && !isSelfClosing)
				{
					if (isClosing)
					{
						openHtmlTags.Pop();
					}
					else
					{
						openHtmlTags.Push(tag);
					}
				}

				// Skips the whole tag: "<b>" moves 3, "</b>" moves 4, and "<br/>" moves 5 because
				// its slash is counted as closing.
				currentCharacter += tag.Length + (isClosing ? 3 : 2);
			}
		}
		else
		{
			currentCharacter++;
		}
	}
}
