/*
 * Exit that ends the stage when used while active. It starts active when the map target is
 * "Escape". For a "Clear" target it stays inactive until a StageClear broadcast arrives.
 * Interaction then broadcasts StageExit.
 */
using UnityEngine;

using SeldaDex.Services;
using SeldaDex.Services.Broadcast;

public class StageExit : BaseInteractableComponent
{
    private StageMapService mapService;

    protected override void OnComponentInitialize()
    {
        base.OnComponentInitialize();

        spriteUriPrefix = "StageExit";
    }

    protected override void OnStart()
    {
        base.OnStart();

        mapService = GameSystem.Instance.mapService;

        BroadcastFilter filter = new BroadcastFilter("StageOperate");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    protected override void OnComponentGenerate()
    {
        // This reads mapService, which is assigned in OnStart, so it relies on OnStart having run
        // before generation.
        if (mapService.mapData.stageTarget == "Escape")
        {
            isActive = true;
        }
        else
        {
            isActive = false;
        }

        SwitchState(isActive);
    }

    public override bool CanInteract()
    {
        return isActive;
    }

    protected override void OnInteract(GameObject src)
    {
        if(isActive)
        {
            broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("StageOperate", "StageExit"));
        }
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "StageOperate" && msg.BroadcastContent == "StageClear")
        {
            // Any target other than "Clear" leaves the exit's state unchanged on StageClear.
            if(mapService.mapData.stageTarget == "Clear")
            {
                isActive = true;

                SwitchState(isActive);
            }
        }
    }
}
