// Stand-in for part of the NGUI plug-in: UISpriteData, one named sprite of an atlas.
using System;

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width = 0;
	public int height = 0;

	public UISpriteData() { }

	public UISpriteData(string name, int width, int height)
	{
		this.name = name;
		this.width = width;
		this.height = height;
	}
}
