// Stand-in for the Facebook SDK for Unity: FBResult (the JSON text or the error a request answers with).
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}
