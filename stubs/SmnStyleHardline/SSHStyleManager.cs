// Stand-in for the SmnStyleHardline outline style package: the style manager keeps the colour
// outline strength last set (ColorOutlineStrength) instead of rendering it. Utilities is only a namespace.
namespace SmnStyleHardline.Core
{
	public class SSHStyleManager
	{
		public static SSHStyleManager API { get; } = new SSHStyleManager();
		public OutlineStyle Outline { get; } = new OutlineStyle();
	}

	public class OutlineStyle
	{
		public float ColorOutlineStrength { get; internal set; }
		public void SetColorOutlineStrength(float strength) => ColorOutlineStrength = strength;
	}
}

namespace SmnStyleHardline.Utilities
{
	class NamespaceOnly { }
}
