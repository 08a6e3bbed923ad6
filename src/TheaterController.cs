/*
 * Starts the theater background music when the object starts and stops it on release, before the
 * base release runs.
 */
using SeldaDex.AudioManagement;
using SeldaDex.Basics;
using SeldaDex.SceneManagement;
using SeldaDex.Services.Broadcast;
using UnityEngine;

/// <summary>
/// 剧场界面控制器.
/// </summary>
public class TheaterController : BaseObject
{
    /// <summary>
    /// BGM播放.
    /// </summary>
    private AudioController bgmPlayer;

    protected override void OnStart()
    {
        bgmPlayer = AudioManager.Instance.Play("GameBGM", "TheaterMusic", Vector3.zero);
    }

    protected override void Release()
    {
        bgmPlayer.Stop();
        base.Release();
    }
}
