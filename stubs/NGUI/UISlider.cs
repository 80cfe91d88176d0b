// Stand-in for part of the NGUI plug-in: UISlider, a progress bar the player can drag.
public class UISlider : UIProgressBar
{
}
