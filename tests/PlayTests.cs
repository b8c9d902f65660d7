using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void ALevelPlayedToItsClearKeepsItsRecords()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);
		Assert.Equal("PlayScene", Game.SceneName);
		Game.Solve();
		Game.Wait(4f);
		Assert.Equal("ClearPopup", Game.PopupName);
		Assert.True(Game.Data.currentLevel.record.isClear);
	}
}
