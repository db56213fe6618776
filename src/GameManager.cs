/*
 * Builds a Run from the inspector settings, with one tube per entry in tubes, and logs its start
 * and finish events. It also forwards NAT table and next-package requests to that run.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    #region Public Inspector Options
    public int speed = 1;
    public int packageCount = 2;
    public GameObject[] tubes;
    #endregion
    private Run run;

    void Start()
    {
        Player player = new Player();
        
        run = new Run(speed, tubes.Length, packageCount, player);
        // The handlers are attached before run.Start, so they are in place when the run starts.
        run.RunStarted += OnRunStarted;
        run.RunFinished += onRunFinished;
        run.Start();
    }

    private void OnRunStarted(object sender, RunEventArgs e) {
        Debug.Log("OnRunStarted");
        Debug.Log("Sender: " + sender.ToString());
        Debug.Log("Event: " + e.Type);
    }

    private void onRunFinished(object sender, RunEventArgs e) {
        Debug.Log("onRunFinished");
        Debug.Log("Sender: " + sender.ToString());
        Debug.Log("Event: " + e.Type);
    }

    /// <summary>
    /// Valid only after Start has created run.
    /// </summary>
    public void GetNATTable() {
        run.GetNATTable();
    }

    public void GetNextPackage() {
        run.GetNextRandomPackage();
    }


}
