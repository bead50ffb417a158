// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): a tap on an object calls
// its IPointerDownHandler.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
