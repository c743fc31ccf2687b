// Stands in for Unity's engine: the event system's handlers, the scene manager, and the UI
// namespace, which the scripts name but do not call.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 delta;
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Unity loads the scene at the end of the frame.
		public static void LoadScene(int sceneBuildIndex)
		{
			Player.LoadScene(sceneBuildIndex);
		}
	}
}

namespace UnityEngine.UI
{
	class Namespace
	{
	}
}
