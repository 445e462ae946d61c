/*
 * Treats the Escape key as an exit request and passes it to MRUC, then quits the application only
 * when ExitResult receives exactly "true".
 */
using UnityEngine;
using CALVINEX;

public class MRAndroidUtility : Singleton<MRAndroidUtility>
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowQuitDialog();
        }
    }    
    public void Init()
    {
    }
    void ShowQuitDialog()
    {
        MRUC.Instance.Exit();
    }
    public void ExitResult(string msg)
    {
        if (msg == "true")
        {
            Application.Quit();
        }
    }
}
