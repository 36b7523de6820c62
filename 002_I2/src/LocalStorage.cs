using System;
using System.IO;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// The save on the device: one file under Application.persistentDataPath holding the name of the
/// signed-in user who wrote it (empty when none) and the save bytes.
/// </summary>
public class LocalStorage
{
	private const string SAVE_FILE_NAME = "SaveGame.bin";

	// User signed in when the local save was last written or read.
	public string m_LegoIDUserName = string.Empty;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	public void Write(byte[] aData)
	{
		LegoIdManager lLegoId = MonoSingleton<LegoIdManager>.Instance;
		if (lLegoId.IsLoggedIn && lLegoId.ConInfo.data.userName != null)
		{
			m_LegoIDUserName = lLegoId.ConInfo.data.userName;
		}
		using (BinaryWriter lWriter = new BinaryWriter(File.Create(FilePath)))
		{
			lWriter.Write(m_LegoIDUserName ?? string.Empty);
			lWriter.Write(aData.Length);
			lWriter.Write(aData);
		}
	}

	/// <summary>Answers at once: SUCCESS with the bytes, or ERROR with null when there is no save.</summary>
	public void Read(Action<EAsyncResult, byte[]> aResponseHandler)
	{
		if (!File.Exists(FilePath))
		{
			aResponseHandler(EAsyncResult.ERROR, null);
			return;
		}
		byte[] lData;
		using (BinaryReader lReader = new BinaryReader(File.OpenRead(FilePath)))
		{
			m_LegoIDUserName = lReader.ReadString();
			lData = lReader.ReadBytes(lReader.ReadInt32());
		}
		aResponseHandler(EAsyncResult.SUCCESS, lData);
	}

	public void Clear()
	{
		if (File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}
		m_LegoIDUserName = string.Empty;
	}
}
