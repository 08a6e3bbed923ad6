/*
 * Spawns one dummy actor each time the stage map is shown. ReceiveBroadcast only raises isSpawning
 * on the StageMapShow message. The next OnUpdate creates the dummy under the character manager at
 * the spawner's position, sets its type from the SpawnMonster value and clears the flag.
 */
using UnityEngine;

using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;

public class SpawnerDummy : BaseStageObjectController
{
    private ResourceURI dummyRes;

    private StageCharacterManager characterManager;

    private int dummyType;

    private bool isSpawning;

    protected override void OnAwake()
    {
        base.OnAwake();

        dummyRes = new ResourceURI("DummyActor", ResourceType.Asset_Bundle);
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
        // Defaults to type 0 when the data has no SpawnMonster entry.
        dummyType = 0;
        if (objectData.featureData.ContainsKey("SpawnMonster"))
        {
            dummyType = int.Parse(objectData.featureData["SpawnMonster"].dataContent);
        }
    }

    protected override void OnUpdate()
    {
        // Creation happens on the next frame loop rather than inside the broadcast call, so
        // several broadcasts before that frame still produce one dummy.
        if (isSpawning)
        {
            GenerateDummy();

            isSpawning = false;
        }
    }

    private void GenerateDummy()
    {
        GameObject dummyInstance = GameSystem.CreateObject(dummyRes);
        dummyInstance.transform.SetParent(characterManager.transform);
        dummyInstance.transform.rotation = Quaternion.identity;

        dummyInstance.transform.position = this.transform.position;

        DummyController dummyCtrl = dummyInstance.GetComponent<DummyController>();
        dummyCtrl.SetupDummyType(dummyType);
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "StageMapOperate" && msg.BroadcastContent == "StageMapShow")
        {
            isSpawning = true;
        }
    }
}
