/*
 * Holds one ambient colour for a level's scene, black by default.
 */
using UnityEngine;

public class LevelAmbient : MonoBehaviour
{
    public Color _sceneAmbientColor = Color.black;
}
