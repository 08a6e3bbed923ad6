/*
 * Spawns monsters from a template once the stage map is shown. GenerateStageObject reads the
 * template index, batch size, interval, cap, element overrides and persistence from the stage
 * data. ReceiveBroadcast sets isActive on StageMapShow, and OnUpdate then ticks spawnTimer and
 * calls GenerateMonster each time an interval elapses. In one-shot mode spawning stops at the cap;
 * in persistent mode OnEnemyDead frees slots so dead monsters are replaced.
 */
using System.Globalization;
using UnityEngine;

using SeldaDex;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using SeldaDex.Utils;

public class SpawnerEnemy : BaseStageObjectController
{
    private int referIndex;
    /// <summary>
    /// Data handed to every monster this spawner creates, with the element overrides below written
    /// into it.
    /// </summary>
    private MonsterBaseData referData;

    private int monsterElement;
    private int shieldElement;

    private int spawnCount;   // 预期数量
    private int spawnSpeed;   // 每次生成数量
    private float spawnTime;  // 生成间隔
    private bool isPersist;   // 持续生成

    private CommonTimer spawnTimer;

    private ResourceURI enemyRes;

    private StageCharacterManager characterManager;

    /// <summary>
    /// Monsters counted against spawnCount. In persistent mode the count drops on each death, so it
    /// equals the number still alive.
    /// </summary>
    private int currentEnemyCount;
    private bool isSpawning;

    protected override void OnAwake()
    {
        base.OnAwake();

        enemyRes = new ResourceURI("EnemyActor", ResourceType.Asset_Bundle);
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
        referIndex = 0;
        if (objectData.featureData.ContainsKey("SpawnMonster"))
        {
            referIndex = int.Parse(objectData.featureData["SpawnMonster"].dataContent);
        }

        // The SpawnMonster value indexes the template list directly and defaults to the first
        // entry.
        MonsterBaseData refTemp = GameSystem.Instance.persistData.monsterTemplates[referIndex];
        referData = new MonsterBaseData(0);
        referData.DeepClone(refTemp);

        // The resource path follows the template's monsterType, so every monster from one spawner
        // uses the same prefab, and types outside 0 to 6 give an empty path.
        enemyRes.resPath = GetMonsterResPathByType(referData.monsterType);

        // A missing SpawnCount or SpawnSpeed stays 0, in which case GenerateMonster adds no
        // monster.
        spawnCount = 0;
        if(objectData.featureData.ContainsKey("SpawnCount"))
        {
            spawnCount = int.Parse(objectData.featureData["SpawnCount"].dataContent);
        }

        spawnSpeed = 0;
        if(objectData.featureData.ContainsKey("SpawnSpeed"))
        {
            spawnSpeed = int.Parse(objectData.featureData["SpawnSpeed"].dataContent);
        }

        spawnTime = 0;
        if (objectData.featureData.ContainsKey("SpawnTime"))
        {
            spawnTime = float.Parse(objectData.featureData["SpawnTime"].dataContent, CultureInfo.InvariantCulture);
        }

        monsterElement = -1;
        if (objectData.featureData.ContainsKey("MonsterElement"))
        {
            monsterElement = int.Parse(objectData.featureData["MonsterElement"].dataContent);
        }
        // A negative or absent MonsterElement picks a random weapon element. It is chosen once
        // here, so all monsters from this spawner share it; the shield element below works the
        // same way.
        if(monsterElement >= 0)
        {
            referData.monsterWeapon.weaponElement = monsterElement;
        }
        else // 随机元素
        {
            referData.monsterWeapon.weaponElement = NumberUtils.RandomInteger(5, 0);
        }

        shieldElement = -1;
        if (objectData.featureData.ContainsKey("MonsterShield"))
        {
            shieldElement = int.Parse(objectData.featureData["MonsterShield"].dataContent);
        }
        if (shieldElement >= 0)
        {
            referData.monsterElement = shieldElement;
        }
        else // 随机元素
        {
            referData.monsterElement = NumberUtils.RandomInteger(5, 0);
        }

        // Only the presence of a SpawnPersist key matters; its value is never read.
        isPersist = objectData.featureData.ContainsKey("SpawnPersist");

        spawnTimer = new CommonTimer(spawnTime, true);

        isSpawning = true;
    }

    private string GetMonsterResPathByType(int type)
    {
        switch(type)
        {
            case 0:
                return "MonsterSkeleton";

            case 1:
                return "MonsterGoblin";

            case 2:
                return "MonsterGhoul";

            case 3:
                return "MonsterCerberus";

            case 4:
                return "MonsterLich";

            case 5:
                return "MonsterBarlog";

            case 6:
                return "MonsterAbyss";

            default:
                return string.Empty;
        }
    }

    protected override void OnUpdate()
    {
        if(isActive)
        {
            if(isPersist)
            {
                // Persistent mode keeps ticking whenever fewer than spawnCount monsters are alive,
                // so each death lets a new batch arrive after the next interval.
                if(currentEnemyCount < spawnCount)
                {
                    spawnTimer.UpdateTimer(Time.deltaTime);
                    if(spawnTimer.Done)
                    {
                        GenerateMonster(spawnSpeed);

                        spawnTimer.ResetTimer();
                    }
                }
            }
            else
            {
                // One-shot example: with SpawnCount 5 and SpawnSpeed 2, the batches are 2, 2 and
                // 1. The third call reaches the cap on its second pass and clears isSpawning,
                // which ends this branch.
                if(isSpawning)
                {
                    spawnTimer.UpdateTimer(Time.deltaTime);
                    if (spawnTimer.Done)
                    {
                        GenerateMonster(spawnSpeed);

                        spawnTimer.ResetTimer();
                    }
                }
            }
        }
    }

    private void GenerateMonster(int speed)
    {
        int currentLevel = GameSystem.Instance.dynamicData.GetCurrentStageLevel();

        // Each batch adds at most "SpawnSpeed" monsters and never more than "SpawnCount" in total
        // (alive at once, in persistent mode).
        for(int i = 0; i < speed; i++)
        {
            if(currentEnemyCount < spawnCount)
            {
                // Each monster is instantiated directly under the character manager found in
                // OnStart.
                GameObject enemyInstance = Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(enemyRes), characterManager.transform);
                enemyInstance.transform.rotation = Quaternion.identity;

                // 出生点随机偏移
                Vector2 offset = NumberUtils.RandomVector2();
                // The random offset is pulled inside the map, adjusted against the grid and moved
                // away from stage objects, each with a 0.5 margin, before the position is applied.
                Vector2 finalPos = this.transform.position;
                finalPos += offset;

                // 约束修正
                finalPos = GameSystem.Instance.mapService.ClampPointWithinMap(finalPos, 0.5f);
                finalPos = GameSystem.Instance.mapService.ClampPointWithGrid(finalPos, 0.5f);
                finalPos = GameSystem.Instance.mapService.AvoidStageObject(finalPos, 0.5f);

                enemyInstance.transform.position = finalPos;

                // 初始化属性
                BaseMonsterController monsterCtrl = enemyInstance.GetComponent<BaseMonsterController>();
                monsterCtrl.SetupMonsterBaseData(referData, currentLevel);
                // This destroy callback is what lets OnEnemyDead update currentEnemyCount.
                monsterCtrl.RegisterDestroyCallback(OnEnemyDead);

                BaseMonsterRobot monsterBot = enemyInstance.GetComponent<BaseMonsterRobot>();
                // The same feature dictionary that configured this spawner is handed to each
                // monster's robot component.
                monsterBot.SetupRobotFeature(objectData.featureData);

                currentEnemyCount++;
            }
            else
            {
                isSpawning = false;

                break;
            }
        }
    }

    private void OnEnemyDead(GameObject src)
    {
        // Freeing a slot here lets persistent mode spawn a replacement. One-shot mode keeps
        // counting the dead, so its total never passes "SpawnCount".
        if (isPersist)
        {
            currentEnemyCount--;
        }
    }

    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "StageMapOperate" && msg.BroadcastContent == "StageMapShow")
        {
            isActive = true;
        }
    }
}
