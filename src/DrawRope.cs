/*
 * Keeps a two-point LineRenderer stretched between two transforms, in edit mode as well as in play
 * mode. A static GameObject gets its endpoints once in Awake; otherwise a coroutine copies both
 * positions after every physics step while the component is enabled.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class DrawRope : MonoBehaviour
{
    public Transform _point1;
    public Transform _point2;

    private LineRenderer _renderer;

    protected void Awake()
    {
        _renderer = GetComponent<LineRenderer>();

        if(gameObject.isStatic)
        {
            _renderer.SetPosition(0, _point1.position);
            _renderer.SetPosition(1, _point2.position);
        }
        else
        {
            StartCoroutine(UpdateRope());
        }
    }

    private IEnumerator UpdateRope()
    {
        while(enabled)
        {
            _renderer.SetPosition(0, _point1.position);
            _renderer.SetPosition(1, _point2.position);

            yield return new WaitForFixedUpdate();
        }
    }
}
