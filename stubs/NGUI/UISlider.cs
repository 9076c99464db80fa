// Stand-in for NGUI: UISlider.
public class UISlider : UIProgressBar
{
}
