/*
 * Runs a paired teleport between two stage devices. Stage data supplies the name of the target
 * device and a start state. When a matching source interacts, UpdateTeleport locks player input
 * and plays the growing effect here. It then broadcasts a TeleportToTarget request carrying the
 * target name, finds the target device through StageController and plays its shrinking effect. The
 * isTeleporting flag, set by both effect coroutines, pauses the interaction cooldown so it only
 * counts while the device is idle.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;

public class DeviceTeleport : BaseInteractableComponent
{
    /// <summary>
    /// Name looked up through StageController when a teleport runs; it stays empty when the data
    /// has no TeleportTarget entry.
    /// </summary>
    private string targetDevice;
    private int deviceState;

    private StageController stageController;

    private ResourceURI effectRes;
    private ParticleController effectCtrl;
    private bool isTeleporting;

    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        effectRes = new ResourceURI("TeleportEffect", ResourceType.Asset_Bundle);

        spriteUriPrefix = "StageTeleportDevice";
    }

    protected override void OnComponentGenerate()
    {
        targetDevice = string.Empty;
        if (objectData.featureData.ContainsKey("TeleportTarget"))
        {
            targetDevice = objectData.featureData["TeleportTarget"].dataContent;
        }

        // A missing DeviceState defaults to 1, so a device is active unless its data gives zero or
        // a negative number, e.g. "0" makes isActive false.
        deviceState = 1;
        if (objectData.featureData.ContainsKey("DeviceState"))
        {
            deviceState = int.Parse(objectData.featureData["DeviceState"].dataContent);
        }
        isActive = (deviceState > 0);

        // The effect object is created once, parented at the device's origin and kept stopped
        // until a teleport plays it.
        GameObject teleportEffect = GameSystem.CreateObject(effectRes);
        teleportEffect.transform.SetParent(this.transform);
        teleportEffect.transform.localPosition = Vector3.zero;

        effectCtrl = teleportEffect.GetComponent<ParticleController>();
        effectCtrl.StopPlay();

        stageController = ObjectManagement.FindComponent<StageController>("StageController", "StageScene");

        SwitchState(isActive);
    }

    protected override void OnUpdate()
    {
        // The cooldown only advances while the device is active and idle, so CanInteract stays
        // false for the whole effect plus whatever cooldown remains afterwards.
        if (isActive && !isTeleporting)
        {
            cooldownTimer.UpdateTimer(Time.deltaTime);
        }
    }

    public void TeleportAsSource()
    {
        StartCoroutine(UpdateTeleportShow());
    }

    public void TeleportAsTarget()
    {
        StartCoroutine(UpdateTeleportHide());
    }

    public override void SwitchInteractable(bool isOn)
    {
        base.SwitchInteractable(isOn);

        // Refreshes the visuals from isActive after the base call has run.
        SwitchState(isActive);
    }

    public override bool CanInteract()
    {
        return isActive && cooldownTimer.Done;
    }

    protected override void OnInteract(GameObject src)
    {
        // Only interaction from an object whose tag equals the current interactSource's tag starts
        // a teleport.
        if (interactSource != null && interactSource.tag == src.tag)
        {
            StartCoroutine(UpdateTeleport());
        }
    }

    private IEnumerator UpdateTeleportShow()
    {
        isTeleporting = true;

        effectCtrl.StartPlay();
        effectCtrl.transform.localScale = Vector3.zero;

        GameSystem.PlaySFX("TeleportStart");

        yield return new WaitForSeconds(0.2f);

        float timer = 0;
        // timer grows by five times the frame time, so the scale-up takes about 0.2 s, and
        // Vector3.Lerp clamps the final step at full scale. With the 0.2 s wait before and 1.0 s
        // after, the whole show lasts about 1.4 s.
        while(timer < 1)
        {
            timer += Time.deltaTime * 5;
            effectCtrl.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer);

            yield return null;
        }

        yield return new WaitForSeconds(1.0f);

        isTeleporting = false;
        effectCtrl.StopPlay();
    }

    private IEnumerator UpdateTeleportHide()
    {
        isTeleporting = true;

        effectCtrl.StartPlay();
        effectCtrl.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.2f);

        GameSystem.PlaySFX("TeleportFinish");

        yield return new WaitForSeconds(0.8f);

        float timer = 0;
        // The same 0.2 s ramp runs in reverse here. With the 0.2, 0.8 and 0.2 s waits the hide
        // lasts about 1.4 s, and it runs on the target device independently of the source
        // coroutine.
        while (timer < 1)
        {
            timer += Time.deltaTime * 5;
            effectCtrl.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, timer);

            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        isTeleporting = false;
        effectCtrl.StopPlay();
    }

    private IEnumerator UpdateTeleport()
    {
        if (InputManager.Instance != null)
        {
            InputManager.Instance.SwitchPlayerInput(false);
        }

        // Yielding the nested enumerator makes Unity finish the whole show effect before the
        // teleport request is sent.
        yield return UpdateTeleportShow();

        AskForTeleport();

        // One frame passes between the broadcast and the lookup of the target device.
        yield return null;
        
        // TeleportAsTarget starts its own coroutine on the target, so input is restored below
        // without waiting for the hide effect to end.
        DeviceTeleport target = stageController.FindObjectByName(targetDevice).GetComponent<DeviceTeleport>();
        if (target != null)
        {
            target.TeleportAsTarget();
        }
        
        yield return null;

        if (InputManager.Instance != null)
        {
            InputManager.Instance.SwitchPlayerInput(true);
        }
    }

    private void AskForTeleport()
    {
        BroadcastInformation msgInfo = BroadcastInformation.CreateInformation("TeleportOperate", "TeleportToTarget");
        msgInfo.PutStringExtra("TargetName", targetDevice);

        broadcastService.BroadcastInformation(msgInfo);
    }
}
