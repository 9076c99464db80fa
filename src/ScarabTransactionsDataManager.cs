/*
 * Queues scarab amount changes, each with a reason, in a local list that is persisted to a
 * settings file, and uploads them as Parse objects. The constructor loads the file, and
 * AddScarabTransaction appends to the list in memory only. Save writes the file, uploads, or does
 * both. After a successful upload, only the entries snapshotted when the upload began are removed
 * and the file is rewritten, so entries added in the meantime stay queued for the next upload.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Parse;

public class ScarabTransactionsDataManager
{
    [Serializable]
    public class ScarabTransactionData
    {
        public ScarabTransactionData(int scarabAmount, string reason)
        {
            ScarabAmount = scarabAmount;
            Reason = reason;
        }

        public int ScarabAmount { get; private set; }
        public string Reason { get; private set; }
    }


    /// <summary>
    /// Maps to the Parse class "ScarabTransactions"; the key strings in each getter and setter must
    /// match the field-name attributes.
    /// </summary>
    [ParseClassName("ScarabTransactions")]
    public class ScarabTransaction : ParseObject
    {
        [ParseFieldName("scarabAmount")]
        public int scarabAmount
        {
            get { return GetProperty<int>("scarabAmount"); }
            set { SetProperty<int>(value, "scarabAmount"); }
        }

        [ParseFieldName("reason")]
        public string reason
        {
            get { return GetProperty<string>("reason"); }
            set { SetProperty<string>(value, "reason"); }
        }
    }

    #region FIELDS
    private const string SCARAB_TRANSACTIONS_FILE_NAME = "SCARTRANDATA.settings";

    private ParseDataHandler _parseHandler;
    private LocalDataHandler _localHandler;

    private List<ScarabTransactionData> _localData;
    #endregion

    #region CONSTRUCTOR
    public ScarabTransactionsDataManager()
    {
        _parseHandler = new ParseDataHandler();
        _localHandler = new LocalDataHandler(SCARAB_TRANSACTIONS_FILE_NAME);

        LoadFromLocal();
    }
    #endregion

    #region SAVE METHODS

    private void SaveToCloud()
    {
        // Save to Parse
        var parseTransactions = new List<ScarabTransaction>();
        // Snapshot of the entries being sent; the success callback removes exactly these entries,
        // so anything added while the request is in flight is kept.
        var uploadedData = new List<ScarabTransactionData>(_localData);
        // Built once from the current Parse user and shared by every object in this upload.
        var tempACL = _parseHandler.GetACL(SignInManager.Instance.Parse.CurrentUser, false, false, false, false);

        foreach (var data in _localData)
        {
            var parseTransaction = new ScarabTransaction();

            parseTransaction.scarabAmount = data.ScarabAmount;
            parseTransaction.reason = data.Reason;
            parseTransaction.ACL = tempACL;

            parseTransactions.Add(parseTransaction);
        }

        // All entries go out in a single call. On failure the list and file are left unchanged, so
        // the same entries are sent again on the next cloud save.
        _parseHandler.AddTransactions(parseTransactions.ToArray(), () => OnParseTransactionSuccess(uploadedData), OnParseTransactionFailed);
    }

    private void LoadFromLocal()
    {
        var data = _localHandler.LoadFile<ScarabTransactionData[]>();

        // A missing file leaves an empty queue.
        if (data == null)
        {
            _localData = new List<ScarabTransactionData>();
            return;
        }

        _localData = new List<ScarabTransactionData>(data);

        foreach (var transaction in _localData)
        {
            Debug.Log(String.Format("LOCAL SCARAB TRANS: {0} {1}", transaction.ScarabAmount, transaction.Reason));
        }
    }

    private void SaveToLocal()
    {
        _localHandler.SaveFile<ScarabTransactionData[]>(_localData.ToArray());
    }

    /// <summary>
    /// Lives in memory only until Save writes the file or the upload succeeds.
    /// </summary>
    public void AddScarabTransaction(int scarabAmount, string reason)
    {
        _localData.Add(new ScarabTransactionData(scarabAmount, reason));
    }

    public void Save(DataProcessType saveType)
    {
        // LocalOnly writes the file only. Both writes the file and then uploads. CloudOnly uploads
        // without writing the file first.
        if (saveType != DataProcessType.CloudOnly)
        {
            SaveToLocal();
            if (saveType == DataProcessType.LocalOnly)
                return;
        }

        SaveToCloud();
    }

    public void Delete(DataProcessType deleteType)
    {
        if (deleteType != DataProcessType.CloudOnly)
            DeleteLocalFile();
    }

    private void DeleteLocalFile()
    {
        _localHandler.DeleteFile();
    }
    #endregion

    #region EVENT HANDLERS
    private void OnParseTransactionSuccess(List<ScarabTransactionData> uploadedData)
    {
        Debug.Log("Saved Transactions!");
        // ScarabTransactionData does not override Equals, so Contains matches by reference.
        // Example: list [t1, t2] is uploaded, t3 is added meanwhile, and success leaves [t3].
        _localData.RemoveAll(uploadedData.Contains);
        SaveToLocal();
    }

    private void OnParseTransactionFailed(ParseHelpers.ParseError errorType, string error)
    {
        // Only logs the error; the entries stay queued.
        Debug.LogError(String.Format("Parse failed to save transactions. {0}, {1}", errorType.ToString(), error));
    }
    #endregion
}
