// Stand-in for the Facebook SDK for Unity: the callback delegates.
public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);
