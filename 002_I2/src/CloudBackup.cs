/*
 * Implements ICloudBackup with methods that take a path and have empty bodies.
 */
using FrimaTools;
using UnityEngine;

[Implementation]
public class CloudBackup : ICloudBackup
{
	#region ICloudBackup implementation

	public void ResetNoBackupFlag(string aPath)
	{ }

	public void SetNoBackupFlag(string aPath)
	{ }

	#endregion
}
