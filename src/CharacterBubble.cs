/*
 * Shows a speaker's name and portrait, and plays fade-in, fade-away or emotion-crossfade clips on
 * the character's Animation component at configurable speeds. ShowActor keeps the previous
 * portrait in a second image so a later crossfade clip can blend from old to new.
 */
using UnityEngine;
using UnityEngine.UI;
using pie.IO;
using TMPro;

public class CharacterBubble : MonoBehaviour
{
    public GameObject Character;
    public GameObject Bubble;
    public RawImage CharacterImage;
    public RawImage CrossfadeImage;
    public TMP_Text ActorName;

    public float NewCharacterFadeInSpeed = 5f;
    public float CharacterFadeAwaySpeed = 5f;
    public float EmotionCrossFadeSpeed = 5f;

    public void ShowActor(string actor, string alias, string emotion)
    {
        Character.SetActive(true);
        Bubble.SetActive(true);

        ActorName.text = actor;
        var newCharacter = ResourceLoader.LoadActor(alias, emotion);

        // Copied before the new texture is assigned, so CrossfadeImage holds the old portrait; if
        // loading returns null, both images keep showing the old one.
        CrossfadeImage.texture = CharacterImage.texture;
        if (newCharacter != null)
        {
            CharacterImage.texture = newCharacter;
        }
    }

    public void Hide()
    {
        Character.SetActive(false);
        Bubble.SetActive(false);
    }

    public void FadeIn()
    {
        PlayAnim("FadeUp00", NewCharacterFadeInSpeed);
    }

    public void FadeOut()
    {
        PlayAnim("FadeAway00", CharacterFadeAwaySpeed);
    }

    public void DoEmotionCrossfade()
    {
        PlayAnim("EmotionCrossFade00", EmotionCrossFadeSpeed);
    }

    public void PlayAnim(string clipName, float speed)
    {
        var animation = Character.GetComponent<Animation>();
        animation.clip = animation.GetClip(clipName);
        // Speed is set on the clip's state by name, so the name must match a clip on the
        // component; a speed of 5 plays it five times faster.
        animation[clipName].speed = speed;
        animation.Play();
    }
}
