using SmnStyleHardline.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests : World
{
	[Fact]
	public void BootHidesTheCursorKeepsItselfAndLoadsTheTitle()
	{
		Load(0);
		Assert.False(Cursor.visible);
		Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
		Assert.Equal(3f, SSHStyleManager.API.Outline.ColorOutlineStrength);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.NotNull(Find("Bootstrap"));
		Assert.NotNull(Find("Title"));
	}
}
