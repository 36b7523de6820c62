// Stand-in for the Vuforia AR SDK (Vuforia): the contour-marker tracker (a forked Vuforia API). Nothing is tracked by itself:
// markers are presented by a test. Stand-in entry points (for tests), on the scene's tracker component:
//   ContourMarkerResult Present(uint aMarkerID, Vector3 aPosition)  a marker is seen at a world position: OnContourMarkerDetected
//     on every registered handler (one result object per marker while it stays tracked; presenting it again moves it and reports again);
//   bool Lose(uint aMarkerID)  the marker leaves the view: OnContourMarkerLost on every handler (false if it was not tracked);
//   ContourMarkerTrackerBehaviour.FindTracker()  the tracker component of the scene, if any.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface IContourMarkerTrackerEventHandler
	{
		void OnInitialized();
		void OnContourMarkerDetected(ContourMarkerResult aContourMarkerResult);
		void OnContourMarkerLost(ContourMarker aContourMarker);
	}

	public class ContourMarker
	{
		public int ID { get; private set; }
		public uint MarkerID { get; private set; }

		public ContourMarker(int aID, uint aMarkerID)
		{
			ID = aID;
			MarkerID = aMarkerID;
		}
	}

	public class ContourMarkerResult
	{
		public ContourMarker ContourMarker { get; private set; }
		public Vector3 Position { get; set; }

		public ContourMarkerResult(ContourMarker aMarker, Vector3 aPosition)
		{
			ContourMarker = aMarker;
			Position = aPosition;
		}
	}

	public class ContourMarkerTrackerBehaviour : MonoBehaviour
	{
		private static int mNextID = 1;
		private readonly List<IContourMarkerTrackerEventHandler> mHandlers = new List<IContourMarkerTrackerEventHandler>();
		private readonly Dictionary<uint, ContourMarkerResult> mTracked = new Dictionary<uint, ContourMarkerResult>();

		public void RegisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler)
		{
			if (mHandlers.Contains(aHandler))
				return;
			mHandlers.Add(aHandler);
			aHandler.OnInitialized();
		}

		public bool UnregisterContourMarkerTrackerEventHandler(IContourMarkerTrackerEventHandler aHandler)
		{
			return mHandlers.Remove(aHandler);
		}

		#region Stand-in entry points
		public static ContourMarkerTrackerBehaviour FindTracker()
		{
			return FindObjectOfType<ContourMarkerTrackerBehaviour>();
		}

		public ContourMarkerResult Present(uint aMarkerID, Vector3 aPosition)
		{
			ContourMarkerResult result;
			if (mTracked.TryGetValue(aMarkerID, out result))
				result.Position = aPosition;
			else
				mTracked[aMarkerID] = result = new ContourMarkerResult(new ContourMarker(mNextID++, aMarkerID), aPosition);
			foreach (IContourMarkerTrackerEventHandler handler in mHandlers.ToArray())
				handler.OnContourMarkerDetected(result);
			return result;
		}

		public bool Lose(uint aMarkerID)
		{
			ContourMarkerResult result;
			if (!mTracked.TryGetValue(aMarkerID, out result))
				return false;
			mTracked.Remove(aMarkerID);
			foreach (IContourMarkerTrackerEventHandler handler in mHandlers.ToArray())
				handler.OnContourMarkerLost(result.ContourMarker);
			return true;
		}
		#endregion
	}
}
