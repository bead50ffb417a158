/*
 * Slides a background image and its crossfade copy toward one side each frame, and shifts a
 * character root by how far the background still has to travel.
 */
using UnityEngine;

public class BackgroundPanner : MonoBehaviour
{
    public GameObject BackgroundImage;
    public GameObject BackgroundImageCrossFade;
    public GameObject CharacterRoot;

    public float PanSpeedFactor = 13;
    public float PanDistance = 75;
    public float CharacterSpeedFactor = 1.5f;

    private PanDirection direction = PanDirection.Left;
    private float panTarget;

    public enum PanDirection { Left, Right }

    public void Pan(PanDirection d)
    {
        panTarget = (d == PanDirection.Left) ? -PanDistance : PanDistance;
        direction = d;
    }

    void Start()
    {
        panTarget = -PanDistance;
    }

    void Update()
    {
        // The background heads opposite to panTarget: Pan(Left) sets panTarget to -75, so the
        // image moves toward +75.
        float target = -panTarget;

        // Move background picture left/right
        Vector3 position = BackgroundImage.transform.localPosition;
        // The step scales with the remaining distance, so motion eases out; at x 0, target 75 and
        // factor 13, it is 975 times deltaTime, about 16 units at 60 fps.
        float step = Mathf.Abs(PanSpeedFactor * (target - position.x)) * Time.deltaTime;
        position.x = Mathf.MoveTowards(BackgroundImage.transform.localPosition.x, target, step);
        BackgroundImage.transform.localPosition = position;
        BackgroundImageCrossFade.transform.localPosition = position;

        // Move character left/right
        Vector3 characterPos = CharacterRoot.transform.localPosition;
        // The offset is zero once the background reaches -panTarget; mid-pan at x 0 with panTarget
        // -75 and factor 1.5 it is -112.5.
        characterPos = new Vector3((position.x + panTarget) * CharacterSpeedFactor, characterPos.y, characterPos.z);
        CharacterRoot.transform.localPosition = characterPos;
    }
}
