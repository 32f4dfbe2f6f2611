/*
 * Checks what a launch reads from stored state: a first boot is a new user bound for MovieScene on
 * the server's API. A second boot in the same data folder reads back the token and the tutorial
 * progress.
 */
using System.IO;
using BellaRio;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Boot_ReadsStoredStateAndLoadsMovieScene()
	{
		Kit.Boot();
		Assert.True(GlobalDataContainer.I.gIsNewUser);
		Assert.Equal(Kit.Server + "/api/", _HTTP.api);
		Assert.Equal("MovieScene", GameManager.I.currentScene);

		// The next launch reads the encrypted token and the progress file back.
		string folder = Application.persistentDataPath;
		// The token is stored encrypted and read back plain; "3101" gives overall step 3 and
		// character intro 1.
		PlayerPrefs.SetString("userToken", Cipher.Encrypt("token-1"));
		File.WriteAllText(Path.Combine(folder, "TutorialProgress.sav"), "3101");
		Kit.Boot(folder);
		Assert.False(GlobalDataContainer.I.gIsNewUser);
		Assert.Equal("token-1", GlobalDataContainer.I.gUserToken);
		Assert.Equal(3, TutorialProgressManager.I.progressTutorialOverall);
		Assert.Equal(1, TutorialProgressManager.I.character_TutorialonDemand_isIntroduced);
	}

	[Fact]
	public void Boot_PlainTokenAndEmptyServerURL()
	{
		Kit.Boot();
		string folder = Application.persistentDataPath;
		// A token stored unencrypted is read as is, and an empty server URL falls back to
		// APIHostHelper.GetAPIHost().
		PlayerPrefs.SetString("userToken", "plain0token");
		Kit.Boot(folder, "");
		Assert.Equal("plain0token", GlobalDataContainer.I.gUserToken);
		Assert.Equal(APIHostHelper.GetAPIHost(), _HTTP.api);
	}
}
