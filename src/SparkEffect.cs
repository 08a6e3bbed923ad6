/*
 * Plays short spark animations through Animator triggers and reports when each one begins and
 * ends. Leaving the Idle state raises effectStartCallback. Returning to Idle raises
 * effectFinishCallback and, after SetupDeleteAfterAnimation, returns the object to the pool.
 */
using SeldaDex.Components;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SparkEffect : MonoBehaviour
{
    private Animator animator;

    private Dictionary<string, int> triggerSet;

    private bool deleteAfterAnimation;

    private bool isIdle = true;

    public event Action effectStartCallback;

    public event Action effectFinishCallback;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        triggerSet = new Dictionary<string, int>();
        // Trigger hashes for the known names are computed once, so StartEffect can skip hashing
        // the string for them.
        triggerSet["SlashSpark"] = Animator.StringToHash("SlashSpark");
        triggerSet["BulletSpark"] = Animator.StringToHash("BulletSpark");
        triggerSet["MagicSpark"] = Animator.StringToHash("MagicSpark");
        triggerSet["DodgeFlash"] = Animator.StringToHash("DodgeFlash");
        triggerSet["ExplosionSpark"] = Animator.StringToHash("ExplosionSpark");
    }

    public void StartEffect(string name)
    {
        if (!string.IsNullOrEmpty(name) && triggerSet.ContainsKey(name))
        {
            animator.SetTrigger(triggerSet[name]);
        }
        else
        {
            // Names not in the set are passed to the animator as strings.
            animator.SetTrigger(name);
        }
    }

    [StateEnterMethod("BaseLayer.Idle")]
    public void EnterIdle()
    {
        // isIdle starts true, so entering Idle without having left it raises nothing and doesn't
        // pool the object.
        if (!isIdle)
        {
            if (this.effectFinishCallback != null)
            {
                this.effectFinishCallback();
            }
            if (deleteAfterAnimation)
            {
                GameObjectPooler.Instance.CacheObject(gameObject);
            }
        }
        isIdle = true;
    }

    [StateExitMethod("BaseLayer.Idle")]
    public void ExitIdle()
    {
        isIdle = false;
        if (this.effectStartCallback != null)
        {
            this.effectStartCallback();
        }
    }

    public void SetupDeleteAfterAnimation()
    {
        deleteAfterAnimation = true;
    }
}
