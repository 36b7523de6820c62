using FrimaEngine;
using UnityEngine;

/// <summary>
/// The signed-in player's copy of the save on the game server ("save" resource, through
/// CloudServices). Clear sends an empty save.
/// </summary>
public class CloudStorage
{
	public void Write(byte[] aData)
	{
		CloudServices.Instance.PostSavegame(MonoSingleton<LegoIdManager>.Instance.Token, aData, OnPosted);
	}

	public void Clear()
	{
		Write(new byte[0]);
	}

	void OnPosted(EAsyncResult aResult)
	{
		if (aResult != EAsyncResult.SUCCESS)
		{
			Debug.LogWarning("CloudStorage: the save could not be sent to the server.");
		}
	}
}
