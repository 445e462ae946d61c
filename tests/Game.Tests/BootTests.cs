/*
 * Boots the game twice. The first boot must load all 51 table files, the monster table and a
 * profile, then land on the intro scene. The second, without the first-run flag, must go to
 * Loading instead.
 */
using CALVINEX;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootLoadsTablesAndProfileThenPlaysTheIntroOnlyOnTheFirstRun()
	{
		Play.Boot();
		Assert.Equal(51, Singleton<ConfigManager>.Instance.FileNames.Count);
		Assert.NotNull(MonsterInfoMgr.GetInstance().getInfoById(1001));
		Assert.NotNull(Singleton<MRData>.Instance.UserProfile);
		Assert.Equal("intro", Application.loadedLevelName);

		Play.Boot(firstRun: false);
		Assert.Equal("Loading", Application.loadedLevelName);
	}
}
