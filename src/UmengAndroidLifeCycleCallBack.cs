/*
 * Keeps this object across scene loads and forwards application pause, resume and quit to the
 * analytics library's onPause, onResume and onKillProcess calls.
 */
using UnityEngine;

public class UmengAndroidLifeCycleCallBack : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Umeng.Analytics.onPause();
        }
        else
        {
            Umeng.Analytics.onResume();
        }
    }

    private void OnApplicationQuit()
    {
        Umeng.Analytics.onKillProcess();
    }
}
