/*
 * While activated, holds the main game camera at _newCameraDistance with player zooming turned
 * off; deactivation restores the distance saved at activation and turns zooming back on. OnEnable
 * fetches the CameraController that both paths use, so neither can run before it.
 */
using UnityEngine;

public class ActivatableCameraFOV : ActivatableObject
{
    public float _newCameraDistance = 120;

    private CameraController _cameraController;
    private float _previousDistance;

    public override void Activate()
    {
        IsActivated = true;

        _previousDistance = _cameraController.ZoomDistance;
        _cameraController.IsZoomingEnabled = false;
        _cameraController.ZoomDistance = _newCameraDistance;

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;

        _cameraController.ZoomDistance = _previousDistance;
        _cameraController.IsZoomingEnabled = true;
    }

    protected void OnEnable()
    {
        _cameraController = GameManager.Instance.MainGameCamera.GetComponent<CameraController>();
        // Captured before DeactivateNow runs below, so that call writes back the camera's current
        // distance instead of the field's default of zero.
        _previousDistance = _cameraController.ZoomDistance;

        if (IsActivated)
        {
            Activate();
        }
        else
        {
            DeactivateNow();
        }
    }
}
