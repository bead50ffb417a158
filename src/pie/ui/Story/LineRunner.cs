/*
 * Plays dialogue lines one at a time as a coroutine. On a change of speaker it fades out the
 * previous bubble, then starts the typed text, shows the speaker with their stored emotion, and
 * waits for input. The main actor always uses the left bubble and everyone else the right, while a
 * line with no actor is narration and shows no bubble. Emotions persist per actor in the episode
 * state, so a line without one reuses the last. GoToNextLine first finishes the typing and then,
 * once DeadTime is spent, releases the wait.
 */
using System.Collections;
using pie.Data.Player;
using UnityEngine;
using Yarn;

namespace pie.ui.Story
{
	public class LineRunner
	{
		const float defaultDeadTime = 0.25f;
			
		const string defaultEmotion = "neutral";

		readonly EpisodeState state;
		readonly DialogueVisual visual;
		readonly AudioPlayer player;
		readonly ProgressiveText dialogueText;
		
		public string MainActor;

		string currentActor;

		public bool WaitingForNextLine = false;
		public bool FadeAwayComplete = true;
		public float DeadTime = 0.0f;
		
		public LineRunner(string mainActor, ProgressiveText dialogueText, EpisodeState state, DialogueVisual visual,
			AudioPlayer player)
		{
			/**
			 * Main actor in Yarn dialogues are always the left character.
			 */
			this.MainActor = mainActor ?? "Angela";
			this.dialogueText = dialogueText;
			this.state = state;
			this.visual = visual;
			this.player = player;
			// Restarts the dead time when typing finishes, so the delay counts from the last
			// character rather than from the start of the line.
			this.dialogueText.OnLineFinished += ResetDeadTime;
		}

		public IEnumerator RunLine(Line line)
		{
			string prevActor = currentActor;
			currentActor = line.actor?.Trim();

			bool isNarration = string.IsNullOrEmpty(currentActor);
			bool actorSwitch = prevActor != currentActor;

			// Going from actor "A" to narration also counts as a switch, so A's bubble is faded
			// out and hidden.
			if (!string.IsNullOrEmpty(prevActor) && actorSwitch)
			{
				FadeAwayComplete = false;
				CharacterBubble prevBubble = GetBubble(prevActor);
				prevBubble.FadeOut();

				// Wait until fade away complete clears this
				while (!FadeAwayComplete)
				{
					yield return null;
				}

				prevBubble.Hide();
			}

			dialogueText.GoalText = line.text;

			if (!isNarration)
			{
				// This is read before ShowActor stores the new emotion. So if the stored emotion
				// is "neutral" and the same actor's line is marked "happy", the bubble
				// cross-fades.
				string currentEmotion = GetEmotion(currentActor);
				string lineEmotion = string.IsNullOrWhiteSpace(line.Emotion) ? currentEmotion : line.Emotion;

				ShowActor(currentActor, line.Emotion);

				PlayBark(line.Bark);

				if (actorSwitch)
				{
					GetBubble(currentActor).FadeIn();
				}
				else if (currentEmotion != lineEmotion)
				{
					GetBubble(currentActor).DoEmotionCrossfade();
				}
			}

			visual.UpdateBackground();
			if (line.isChoice)
			{
				// Choice lines return at once without waiting for input.
				yield break;
			}

			WaitingForNextLine = true;
			DeadTime = defaultDeadTime;
			while (WaitingForNextLine)
			{
				yield return null;
			}
		}

		public void GoToNextLine()
		{
			if (WaitingForNextLine)
			{
				if (dialogueText.InProgress)
				{
					// Line still typing: reveal immediately
					dialogueText.SkipToEnd();
				}
				else if (DeadTime <= 0)
				{
					// Line fully typed and dead time passed: next line
					WaitingForNextLine = false;
				}
			}
		}
		
		void ResetDeadTime()
		{
			DeadTime = defaultDeadTime;
		}

		CharacterBubble GetBubble(string actorName)
		{
			return IsMainActor(actorName) ? visual.LeftCharacter : visual.RightCharacter;
		}
		
		string UpdateEmotion(string actor, string emotion)
		{
			if (string.IsNullOrWhiteSpace(emotion))
			{
				return GetEmotion(actor);
			}
			state.ActorEmotions[actor] = emotion;
			return emotion;
		}

		void PlayBark(string bark)
		{
			if (string.IsNullOrEmpty(bark))
			{
				return;
			}

			player.PlaySound(bark);
		}

		void ShowActor(string actor, string emotion)
		{
			emotion = UpdateEmotion(actor, emotion);
			string alias = GetAlias(actor);
			if (IsMainActor(actor))
			{
				visual.LeftCharacter.ShowActor(actor, alias, emotion);
				visual.Panner.Pan(BackgroundPanner.PanDirection.Left);
			}
			else
			{
				visual.RightCharacter.ShowActor(actor, alias, emotion);
				visual.Panner.Pan(BackgroundPanner.PanDirection.Right);
			}
		}

		string GetAlias(string actor)
		{
			return state.ActorAliases.ContainsKey(actor)
				? state.ActorAliases[actor]
				: actor;
		}

		bool IsMainActor(string actor)
		{
			return actor == MainActor;
		}

		string GetEmotion(string actor)
		{
			return state.ActorEmotions.ContainsKey(actor)
				? state.ActorEmotions[actor]
				: defaultEmotion;
		}
	}
}
