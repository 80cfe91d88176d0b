// Stand-in for part of the NGUI plug-in: UIScrollBar, the bar that shows (and sets) a scroll view's position.
public class UIScrollBar : UIProgressBar
{
}
