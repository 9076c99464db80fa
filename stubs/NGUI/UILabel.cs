// Stand-in for NGUI: UILabel.
public class UILabel : UIWidget
{
    private string mText = "";
    private int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }
}
