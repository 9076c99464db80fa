/*
 * Saves a reward claim, holding an email and a product code, as a Parse object and calls onDone
 * once the save succeeds. The singleton's constructor registers RewardClaim with Parse before any
 * claim is made. A coroutine started through the game manager checks the save each frame. On
 * failure it logs the error and never calls onDone.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

using Parse;

using UnityEngine;

public class ThreeDPrintingHandler
{
    /// <summary>
    /// Stored in the RewardClaims class, with email and productCode columns.
    /// </summary>
    [ParseClassName("RewardClaims")]
    public class RewardClaim : ParseObject
    {
        [ParseFieldName("email")]
        public string email
        {
            get { return GetProperty<string>("email"); }
            set { SetProperty<string>(value, "email"); }
        }

        [ParseFieldName("productCode")]
        public string productCode
        {
            get { return GetProperty<string>("productCode"); }
            set { SetProperty<string>(value, "productCode"); }
        }
    }

    #region FIELDS
    private static ThreeDPrintingHandler _instance;
    #endregion

    #region PROPERTIES
    public static ThreeDPrintingHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ThreeDPrintingHandler();
            }

            return _instance;
        }
    }
    #endregion

    #region CONSTRUCTOR
    private ThreeDPrintingHandler()
    {
        ParseObject.RegisterSubclass<RewardClaim>();
    }
    #endregion

    #region CLAIM METHODS
    public void ClaimReward(string email, string productCode, Action onDone)
    {
        var claim = new RewardClaim();
        claim.email = email;
        claim.productCode = productCode;
        // An empty ACL grants no public read or write access, so clients can't read the claim back
        // after saving it.
        claim.ACL = new ParseACL();

        GameManager.Instance.CoroutineProvider(WaitForClaimSaved(claim.SaveAsync(), productCode, onDone));
    }

    private IEnumerator WaitForClaimSaved(Task saveClaim, string productCode, Action onDone)
    {
        while (!saveClaim.IsCompleted)
        {
            yield return null;
        }

        if (saveClaim.IsFaulted || saveClaim.IsCanceled)
        {
            Debug.LogError(String.Format("ThreeDPrintingHandler: Failed to claim reward {0}. {1}", productCode, saveClaim.Exception));
            yield break;
        }

        Debug.Log("Claimed 3D printing reward: " + productCode);

        if (onDone != null)
            onDone();
    }
    #endregion
}
