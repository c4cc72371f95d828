using UnityEngine;
using Xunit;

public class WorldMapTests
{
	public WorldMapTests() { Host.Start(); }

	[Fact]
	public void StartLoadsProgressTextsAndIntroMusic()
	{
		GameManager manager = GameManager.Instance();
		Assert.Equal(new[] { 0, 0, 1, 1, 1, 1 }, new[] { manager.goldCount, manager.rubyCount, manager.CurrentStage, manager.HighStage, manager.char_num, manager.charPurchase });
		Assert.Equal("Not enough gold. Go to the gold shop?", manager.getText("No_gold", "English"));
		Assert.Equal("Sounds/bgm_intro", manager.BgAudio.clip.name);
		Assert.True(manager.BgAudio.isPlaying);
		Assert.Equal(0, EngineHost.errors);
	}
}
