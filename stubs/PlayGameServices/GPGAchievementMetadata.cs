// Stand-in for Prime31 Play Game Services: GPGAchievementMetadata (one achievement's metadata and the local player's progress).
public class GPGAchievementMetadata
{
	public string achievementId;
	public string name;
	public string achievementDescription;
	public int type;
	public int state;
	public int completedSteps;
	public int numberOfSteps;

	internal GPGAchievementMetadata Clone()
	{
		return (GPGAchievementMetadata)MemberwiseClone();
	}
}
