/*
 * Moves the dialogue to its next line when a pointer presses on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickToContinue : MonoBehaviour, IPointerDownHandler
{
    public DialogueUI dui;

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log(gameObject.name + " Was Clicked.");
        dui.lineRunner.GoToNextLine();
    }
}
