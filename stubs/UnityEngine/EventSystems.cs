// Stand-in for Unity's event system: the click that a pointer delivers to a UI element.
namespace UnityEngine.EventSystems;

public class PointerEventData
{
}

public interface IPointerClickHandler
{
	void OnPointerClick(PointerEventData eventData);
}
