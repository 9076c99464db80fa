// Stand-in for Prime31 Play Game Services: GPGPlayerInfo (the signed-in player).
public class GPGPlayerInfo
{
	public string playerId;
}
