// Stand-in for NGUI: UIButton.
public class UIButton : UIButtonColor
{
}
