/*
 * Creates the player once the stage map has been generated. On the StageMapGenerated message it
 * schedules GeneratePlayer through ExecuteNext. That method instantiates the player prefab at the
 * spawner under the character manager, registers it and broadcasts StageMapShow. SpawnerEnemy and
 * SpawnerDummy wait for that message before they begin spawning.
 */
using UnityEngine;

using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;

public class SpawnerPlayer : BaseStageObjectController
{
    private StageCharacterManager characterManager;

    private ResourceURI playerRes;

    protected override void OnAwake()
    {
        base.OnAwake();

        playerRes = new ResourceURI("PlayerActor", ResourceType.Asset_Bundle);
    }

    protected override void OnStart()
    {
        base.OnStart();

        characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");

        BroadcastFilter filter = new BroadcastFilter("StageMapOperate");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    protected override void GenerateStageObject()
    {
        
    }

    private void GeneratePlayer()
    {
        GameObject playerInstance = Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(playerRes), characterManager.transform);
        playerInstance.transform.position = this.transform.position;
        playerInstance.GetComponent<PlayerController>().RegisterDestroyCallback(OnPlayerDestory);

        // The player is registered with the character manager before StageMapShow is sent.
        characterManager.RegisterPlayerCharacter(playerInstance);

        BroadcastInformation broadcastInfo = BroadcastInformation.CreateInformation("StageMapOperate", "StageMapShow");
        broadcastService.BroadcastInformation(broadcastInfo);
    }

    private void OnPlayerDestory(GameObject src)
    {

    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "StageMapOperate" && msg.BroadcastContent == "StageMapGenerated")
        {
            ExecuteNext(GeneratePlayer);
        }
    }
}
