using BellaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountTests
{
	// A returning player: signed up once, then the next launch taps the title screen.
	static HomeSceneManager ReturningPlayerAtTitle(string serverURL = null)
	{
		Kit.Boot();
		GameManager.I.appSignUp("Ann", 1);
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.gUserToken != null && !GameManager.I.apiLoading));
		Kit.Boot(Application.persistentDataPath, serverURL);
		return Kit.Make<HomeSceneManager>();
	}

	[Fact]
	public void LogIn_LoadsSongSelection()
	{
		HomeSceneManager home = ReturningPlayerAtTitle();
		EngineHost.Frame(0.016f);
		home.HomeSceneOnClick();
		Assert.True(Kit.WaitFor(() => SceneManager.GetActiveScene().name == "SongSelectionScene"));
		Assert.Equal("Ann", GlobalDataContainer.I.gUserName);
		Assert.NotEmpty(GameManager.I.user.songs);
	}
}
