/*
 * Drives a set of reaction objects from the state of a set of action objects. OnEnable checks the
 * lists and starts one polling coroutine chosen by _requirements. Every half second that coroutine
 * tests whether all actions, any action, or at least _requiresNumberAmount actions are activated.
 * When the test first passes it activates the reactions one by one (or deactivates them when
 * _reactionInvert is set), optionally panning the camera over them, and when the test later fails
 * it does the opposite without the camera. _isActivating pauses polling until a sweep finishes,
 * and _isActivationComplete remembers which change was last handled.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivationRelation : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Replaces an _activationDelay of exactly zero, so each sweep still yields between reactions.
    /// </summary>
    private const float MINIMUM_ACTIVATION_DELAY = 0.01f;
    public List<ActivatableObject> _actions = new List<ActivatableObject>();
    public ActionRequirements _requirements = ActionRequirements.RequiresAll;
    public int _requiresNumberAmount = 0;
    public List<ActivatableObject> _reactions = new List<ActivatableObject>();
    public bool _reactionInvert = false;
    public List<ActivatableObject> _skipShow = new List<ActivatableObject>();
    public float _activationDelay = 0.1f;
    public bool _activationShow = true;
    public bool _activationShowOnce = true;

    /// <summary>
    /// True once the reactions have been switched to their "condition met" state; the trackers flip
    /// it only when the condition changes, so reactions are not re-triggered on every poll.
    /// </summary>
    bool _isActivationComplete = false;
    /// <summary>
    /// Set while ActivateAllReactions or DeactivateAllReactions is stepping through _reactions; the
    /// trackers skip their check while it is true.
    /// </summary>
    bool _isActivating = false;
    CameraController _camera = null;
    Transform _playerTrans = null;

    /// <summary>
    /// _isShowing stops a second camera show from starting while one is running; _alreadyShown,
    /// together with _activationShowOnce, limits showing to the first activation.
    /// </summary>
    bool _isShowing = false;
    bool _alreadyShown = false;
    #endregion Variables

    #region IEnumerators
    /// <summary>
    /// Polls every 0.5 seconds, and the loop ends at the first check after the component is
    /// disabled. An empty _actions would also count as all activated, but OnEnable refuses to start
    /// with one.
    /// </summary>
    IEnumerator ActionTrackerAll() {
            while (enabled)
        {
        if (!_isActivating)
        {
        if (_actions.FindAll(actionObj => actionObj.IsActivated).Count == _actions.Count)
        {
        if (!_isActivationComplete)
        {
        if (_reactionInvert)
        {
        StartCoroutine(DeactivateAllReactions(_activationShow));
        }
        else
        {
        StartCoroutine(ActivateAllReactions(_activationShow));
        }

        _isActivationComplete = true;
        }
        }
        else
        {
        if (_isActivationComplete)
        {
        if (_reactionInvert)
        {
        // Reversing after the condition is lost never moves the camera.
        StartCoroutine(ActivateAllReactions(false));
        }
        else
        {
        StartCoroutine(DeactivateAllReactions(false));
        }

        _isActivationComplete = false;
        }
        }
        }

        yield return new WaitForSeconds(0.5f);
        }
        }

        /// <summary>
        /// Handles changes the same way as ActionTrackerAll, but one activated action is enough.
        /// </summary>
        IEnumerator ActionTrackerOne() {
            while (enabled)
        {
        if (!_isActivating)
        {
        if (_actions.Find(actionObj => actionObj.IsActivated) != null)
        {
        if (!_isActivationComplete)
        {
        if (_reactionInvert)
        {
        StartCoroutine(DeactivateAllReactions(_activationShow));
        }
        else
        {
        StartCoroutine(ActivateAllReactions(_activationShow));
        }

        _isActivationComplete = true;
        }
        }
        else
        {
        if (_isActivationComplete)
        {
        if (_reactionInvert)
        {
        StartCoroutine(ActivateAllReactions(false));
        }
        else
        {
        StartCoroutine(DeactivateAllReactions(false));
        }

        _isActivationComplete = false;
        }
        }
        }

        yield return new WaitForSeconds(0.5f);
        }
        }

        /// <summary>
        /// Counts the activated actions and compares with &gt;=, so with 5 actions and
        /// _requiresNumberAmount 3, any three active actions meet the condition and dropping to two
        /// undoes it.
        /// </summary>
        IEnumerator ActionTrackerNumber() {
            while (enabled)
        {
        if (!_isActivating)
        {
        int count = _actions.FindAll(actionObj => actionObj.IsActivated).Count;

        if (count >= _requiresNumberAmount)
        {
        if (!_isActivationComplete)
        {
        if (_reactionInvert)
        {
        StartCoroutine(DeactivateAllReactions(_activationShow));
        }
        else
        {
        StartCoroutine(ActivateAllReactions(_activationShow));
        }

        _isActivationComplete = true;
        }
        }
        else
        {
        if (_isActivationComplete)
        {
        if (_reactionInvert)
        {
        StartCoroutine(ActivateAllReactions(false));
        }
        else
        {
        StartCoroutine(DeactivateAllReactions(false));
        }

        _isActivationComplete = false;
        }
        }
        }

        yield return new WaitForSeconds(0.5f);
        }
        }

        /// <summary>
        /// _isActivating is set before the first yield, so it is already true when StartCoroutine
        /// returns to the tracker. The sweep waits one delay, then one more after each reaction:
        /// with 3 reactions and a delay of 0.1 seconds it ends after 0.4 seconds. The camera show
        /// runs alongside it in its own coroutine.
        /// </summary>
        IEnumerator ActivateAllReactions(bool showActivations) {
        _isActivating = true;

        if (showActivations)
        {
        StartCoroutine(ShowActivations());
        }

        yield return new WaitForSeconds(_activationDelay);

        foreach (ActivatableObject reactionObj in _reactions)
        {
        reactionObj.Activate();
        yield return new WaitForSeconds(_activationDelay);
        }

        _isActivating = false;
        }

        /// <summary>
        /// Works like ActivateAllReactions but calls Deactivate on each reaction, with the same
        /// timing.
        /// </summary>
        IEnumerator DeactivateAllReactions(bool showActivations) {
        _isActivating = true;

        if (showActivations)
        {
        StartCoroutine(ShowActivations());
        }

        yield return new WaitForSeconds(_activationDelay);

        foreach (ActivatableObject reactionObj in _reactions)
        {
        reactionObj.Deactivate();
        yield return new WaitForSeconds(_activationDelay);
        }

        _isActivating = false;
        }

        /// <summary>
        /// Visits each reaction not listed in _skipShow, waits until the camera is within
        /// MaxDistance plus 0.5 of it, lingers for one _activationDelay, then returns the camera to
        /// the player. _alreadyShown is set even when every reaction is skipped.
        /// </summary>
        IEnumerator ShowActivations()
        {
        float lerpTolerance = 0.5f;
        if (_isShowing)
        {
        yield break;
        }
        if (_activationShowOnce && _alreadyShown)
        {
        yield break;
        }

        _isShowing = true;
        _alreadyShown = true;

        foreach (ActivatableObject reactionObj in _reactions)
        {
        if (ShowReaction(reactionObj))
        {
        _camera.SetCameraTarget(reactionObj.transform);

        while (_camera.DistanceToTarget > _camera.MaxDistance + lerpTolerance)
        {
        yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(_activationDelay);
        }
        }

        _isShowing = false;
        _camera.SetCameraTarget(_playerTrans);
        }

        bool ShowReaction(ActivatableObject obj)
        {
        return _skipShow.Find(ao => ao == obj) == null;
        }
        #endregion IEnumerators
        
        #region Unity Events
        protected void Awake() {
        _camera = GameManager.Instance.MainGameCamera.GetComponent<CameraController>();
        _playerTrans = GameManager.Instance.Player.transform;
        // Null entries are removed here so the loops and lookups below never meet them; Unity's ==
        // null also matches destroyed objects.
        _actions.RemoveAll(ao => ao == null);
        _reactions.RemoveAll(ao => ao == null);
        _skipShow.RemoveAll(ao => ao == null);
        }

        protected void OnEnable() {
        // Each failed check deactivates the whole GameObject, so no tracker is started.
        if (_actions == null || _actions.Count == 0)
        {
        Debug.LogWarning(string.Format("No Actions defined for ActivationRelation {0}. Nothing will ever happen. Disabling!", gameObject.name));
        gameObject.SetActive(false);
        return;
        }

        if (_reactions == null || _reactions.Count == 0)
        {
        Debug.LogWarning(string.Format("No Reactions defined for ActivationRelation {0}. Nothing will ever happen. Disabling!", gameObject.name));
        gameObject.SetActive(false);
        return;
        }

        if (_requirements == ActionRequirements.RequiresNumber && _requiresNumberAmount <= 0)
        {
        Debug.LogWarning(string.Format("Requirements for ActivitionRelation {0} is set to ActionRequirements.RequiresNumber, but Requires Number Amount is smaller or equal to 0. Disabling!", gameObject.name));
        gameObject.SetActive(false);
        return;
        }

        if (_activationDelay == 0.0f)
        {
        _activationDelay = MINIMUM_ACTIVATION_DELAY;
        }

        // Exactly one tracker is started per enable; the default case is reached only by a value
        // outside the three named ones.
        switch (_requirements)
        {
        case ActionRequirements.RequiresAll:
        StartCoroutine(ActionTrackerAll());
        break;
        case ActionRequirements.RequiresOne:
        StartCoroutine(ActionTrackerOne());
        break;
        case ActionRequirements.RequiresNumber:
        StartCoroutine(ActionTrackerNumber());
        break;
        default:
        Debug.LogError(string.Format("ActivitionRelation {0} has an invalid Requirement specified!", gameObject.name));
        gameObject.SetActive(false);
        break;
        }
        }
        #endregion Unity Events

        public enum ActionRequirements
        {
        RequiresAll,
        RequiresOne,
        RequiresNumber
    }
}
