// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): HorizontalScrollSnap, a paged horizontal scroll; Invalidate re-reads its pages.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public int StartingScreen;

		public int ScreenCount { get; private set; }
		public int CurrentPage { get; private set; }

		// Counts the pages (the active children of the scroll content, or of this object) and goes back to the starting page.
		public void Invalidate()
		{
			ScrollRect scroll = GetComponent<ScrollRect>();
			Transform content = scroll != null && scroll.content != null ? scroll.content : transform;
			int count = 0;
			for (int i = 0; i < content.childCount; i++)
			{
				if (content.GetChild(i).gameObject.activeSelf)
					count++;
			}
			ScreenCount = count;
			CurrentPage = Mathf.Clamp(StartingScreen, 0, Mathf.Max(0, count - 1));
		}
	}
}
