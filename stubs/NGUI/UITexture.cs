// Stand-in for part of the NGUI plug-in: UITexture, a widget showing a texture.
using UnityEngine;

public class UITexture : UIWidget
{
}
