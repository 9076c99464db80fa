/*
 * Logs a warning or error to the console and draws a matching icon at a world position in the
 * Scene view.
 */
using UnityEngine;

/// <summary>
/// Used to notify global warnings and errors
/// </summary>
public class VisualLogGizmo 
{
  //==============================Constants============================= 	
	private const string WARNING_EXCLAMATION = "WarningExclamation.png";
	private const string ERROR_EXCLAMATION = "ErrorExclamation.png";
	
 //==============================Methods=============================	
  //--------------------------------------------------------------------
  // LogGizmoWarning()
  //--------------------------------------------------------------------
	public static void LogGizmoWarning(Vector3 position, string log)
	{
		Debug.LogWarning(log);
		// Gizmos.DrawIcon only draws when called from OnDrawGizmos or OnDrawGizmosSelected; the
		// file name is looked up in the Assets/Gizmos folder, and true lets the icon scale with
		// distance.
		Gizmos.DrawIcon(position, WARNING_EXCLAMATION, true);
	}
	
  //--------------------------------------------------------------------
  // LogGizmoError()
  //--------------------------------------------------------------------	
	public static void LogGizmoError(Vector3 position, string log)
	{
		Debug.LogError(log);
		Gizmos.DrawIcon(position, ERROR_EXCLAMATION, true);
	}
}
