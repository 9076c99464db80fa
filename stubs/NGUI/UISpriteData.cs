// Stand-in for NGUI: UISpriteData.
public class UISpriteData
{
    public string name = "Sprite";
}
