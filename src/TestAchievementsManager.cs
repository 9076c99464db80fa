/*
 * Draws a debug panel with buttons that sign in and out, log sign-in status, open the achievements
 * screen, log achievement metadata from the games plugin and from DataManager, and delete cloud
 * data for a slot typed into the text field.
 */
using UnityEngine;

public class TestAchievementsManager : MonoBehaviour 
{
	string _achievementTextBox = string.Empty;

	protected void OnEnable ()
	{
	}
	protected void OnGUI ()
	{
		// On a 1920x1080 screen the area starts at (0, 270) and is 960 wide and 810 high.
		GUILayout.BeginArea (new Rect (0, Screen.height / 4, Screen.width / 2, Screen.height - Screen.height / 4));
		GUILayout.Space (10);

		GUILayout.Label ("Achievements");

		// The text is read only by the delete button, as a slot number.
		_achievementTextBox = GUILayout.TextField (_achievementTextBox, GUILayout.Height (40));

		if(GUILayout.Button ("Sign In", GUILayout.Height (40)))
		{
            SignInManager.Instance.SignIn (null, null);
		}
		
		if(GUILayout.Button ("Sign Out", GUILayout.Height (40)))
		{
            SignInManager.Instance.SignOut ();
		}

		if(GUILayout.Button ("Is Signed in?", GUILayout.Height (40)))
		{
            Debug.Log ("Is Signed in to Parse? " + SignInManager.Instance.Parse.IsSignedIn);
			Debug.Log ("Is Signed in to Google? " + SignInManager.Instance.GoogleGameService.IsSignedIn);
		}
        
        if(GUILayout.Button ("Show Achievments", GUILayout.Height (40)))
        {
            PlayGameServices.showAchievements();
        }

        if (GUILayout.Button("Metadata", GUILayout.Height(40)))
        {
          
            foreach( GPGAchievementMetadata achievement in PlayGameServices.getAllAchievementMetadata() )
            {
                Debug.Log("Name: " + achievement.name + " Achievement Description: " + achievement.achievementDescription);
                Debug.Log("Completed Steps: " + achievement.completedSteps + " Number of Steps: " + achievement.numberOfSteps);
                Debug.Log("State: " + achievement.state + " Type: " + achievement.type);
                Debug.Log("******************");
            }
        }

        if (GUILayout.Button("Structured Metadata", GUILayout.Height(40)))
        {

            foreach (AchievementsManager.AchievementData aData in DataManager.Instance.Achievements.AchievementsDataList)
            {
                Debug.Log("Name: " + aData.Name);
                Debug.Log("Achievement ID: " + aData.AchievementID + " Achievement Des: " + aData.Description);
                Debug.Log("Completed Steps: " + aData.CompletedSteps + " Number of Steps: " + aData.NumberOfSteps);
                Debug.Log("State: " + aData.State.ToString() + " Type: " + aData.Type.ToString());
                Debug.Log("******************");
            }
        }

		if(GUILayout.Button ("Delete Data from Slot: (input slot number in Textfield Above)", GUILayout.Height (40)))
		{
            int slot;
            // Text that is not an integer is ignored and nothing is deleted.
            if (int.TryParse (_achievementTextBox, out slot))
                PlayGameServices.deleteCloudDataForKey(slot, true);
        }
		GUILayout.EndArea ();
	}

	/// <summary>
	/// Logs an achievement together with the state passed in.
	/// </summary>
	private void OnDone (AchievementsManager.Achievement achievement, AchievementsManager.AchievementState state)
	{
		Debug.Log ("Achievement: " + achievement + " State: " + state);
	}
}
