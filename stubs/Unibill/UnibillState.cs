// Stand-in for Unibill: UnibillState.
public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR
}
