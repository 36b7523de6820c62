using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void VersionFileIsParsedAtInit()
	{
		Assert.Equal("1.4.2", FrimaEngine.MonoSingleton<ApplicationManager>.Instance.GameVersion);
		Assert.True(Directory.Exists(Path.Combine(mPersistentPath, "Resources", "Configs")));
	}
}
