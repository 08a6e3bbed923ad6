/*
 * Holds the current stage map, answers spatial queries against it, and can build a new random
 * cave-like stage with placed objects. A map arrives through LoadMap or LoadMapFromJson, or from
 * the RandomGenerateStageMap coroutine. Every path ends with mapObjectCoords, a cell-key index of
 * object identifiers, in step with mapData.mapObjects. The query methods (clamping, obstacle
 * checks, CheckFlashBlock) read the structure layer and that index, so their answers only mean
 * something once a map is loaded or generated. Generation runs in a fixed order: random wall fill
 * and smoothing, wall marking by tValue, map rect update, tile decoration, then a cell-by-cell
 * scan. That scan places a player spawner, a stage exit, and traps, devices and enemy spawners
 * cloned from templates built in InitService.
 */
using UnityEngine;
using System.Collections.Generic;

using SeldaDex.Services;
using SeldaDex.Utils;

/// <summary>
/// InitService must run before any other member, because it creates mapData, the coordinate index
/// and every template that generation clones.
/// </summary>
public class StageMapService : EmptyService{

    public const string SERVICE_NAME = "StageMapService";

    /// <summary>
    /// Replaced as a whole by LoadMap, LoadMapFromJson and RandomGenerateStageMap, and every query
    /// reads whichever instance is current. A reference to the old map kept elsewhere is not
    /// updated by these calls.
    /// </summary>
    public StageMapData mapData{get; private set;}

    /// <summary>
    /// Maps a cell key built by GetStringID, such as "(3,-2)", to the identifier of the object in
    /// that cell, so it records at most one object per cell. Generation both reads and writes it so
    /// that no two generated objects share a cell. Keys come only from GetStringID and do not match
    /// NaviUnit.id's "[3,-2]" form.
    /// </summary>
    private Dictionary<string, int> mapObjectCoords;

    /// <summary>
    /// Templates for the two one-per-map objects. They are kept out of comTemplate because
    /// GenerateStageComponents places them by its own rising-chance rule, not through
    /// CheckComponentSlot.
    /// </summary>
    private StageMapObject playerSpawnerTemp;
    private StageMapObject stageExitTemp;
    /// <summary>
    /// Trap and device templates keyed by objectClass. PutComponentInSlot indexes this dictionary
    /// with every non-spawner type that CheckComponentSlot can return, so a type added there also
    /// needs an entry here, or the lookup throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, StageMapObject> comTemplate;

    /// <summary>
    /// Enemy spawner templates grouped into families. PutComponentInSlot picks a family with one
    /// random draw, then picks an entry by list index. Each family therefore needs at least one
    /// template.
    /// </summary>
    private List<StageMapObject> skeletonSpawner;
    private List<StageMapObject> goblinSpawner;
    private List<StageMapObject> ghoulSpawner;
    private List<StageMapObject> cerberusSpawner;
    private List<StageMapObject> lichSpawner;
    private List<StageMapObject> barlogSpawner;
    private List<StageMapObject> abyssSpawner;

    /// <summary>
    /// Per-run generation state shared by GenerateStageComponents and PutComponentInSlot: the
    /// spawner cap from GetSpawnerCountByType, the spawners placed so far, the current spawner
    /// chance, and the identifier the next placed object will take. GenerateStageComponents resets
    /// all four when it starts.
    /// </summary>
    private int maxSpawnerCount;
    private int enemySpawnerCount;
    private float enemySpawnerProb;
    private int componentIdentifier;

    public struct StageComponentHolder{
        public int type;
        public float prob;
    }

    /// <summary>
    /// Creates an empty map and an empty index, then builds every template. Calling it again
    /// discards the current map and rebuilds the templates.
    /// </summary>
    public override void InitService(){
       mapData = new StageMapData();	
       mapObjectCoords = new Dictionary<string, int>();
       InitComTemplate();
    }

    /// <summary>
    /// Builds every template in code. Each enemy spawner template gets six string FeatureData
    /// entries: SpawnMonster, SpawnCount, SpawnSpeed, SpawnTime, MonsterStrategy and MonsterActive.
    /// Across these templates only SpawnMonster and SpawnCount vary; the other four are "1" in
    /// every template. Entries are stored under each FeatureData's dataKey, so writing a key twice
    /// keeps the later entry.
    /// </summary>
    private void InitComTemplate(){
        comTemplate = new Dictionary<int, StageMapObject>();

        playerSpawnerTemp = new StageMapObject();
        playerSpawnerTemp.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_PLAYER_SPAWNER;
        playerSpawnerTemp.objectName = "PlayerSpawnerTemp";

        stageExitTemp = new StageMapObject();
        stageExitTemp.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_EXIT;
        stageExitTemp.objectName = "StageExitTemp";

        StageMapObject contactTrap = new StageMapObject();
        contactTrap.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP;
        contactTrap.objectName = "ContactTrapTemp";
        // The key is the template's objectClass. Two templates with the same class would overwrite
        // each other, and only the later one would ever be cloned.
        comTemplate[contactTrap.objectClass] = contactTrap;

        StageMapObject fallDownTrap = new StageMapObject();
        fallDownTrap.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP;
        fallDownTrap.objectName = "FalldownTrapTemp";
        comTemplate[fallDownTrap.objectClass] = fallDownTrap;

        StageMapObject explosiveTrap = new StageMapObject();
        explosiveTrap.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP;
        explosiveTrap.objectName = "ExplosiveTrapTemp";
        comTemplate[explosiveTrap.objectClass] = explosiveTrap;

        StageMapObject elementSprayer = new StageMapObject();
        elementSprayer.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER;
        elementSprayer.objectName = "ElementSprayerTemp";
        comTemplate[elementSprayer.objectClass] = elementSprayer;

        StageMapObject elementBomb = new StageMapObject();
        elementBomb.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB;
        elementBomb.objectName = "ElementBombTemp";
        comTemplate[elementBomb.objectClass] = elementBomb;

        StageMapObject explosiveDevice = new StageMapObject();
        explosiveDevice.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE;
        explosiveDevice.objectName = "ExplosiveDeviceTemp";
        comTemplate[explosiveDevice.objectClass] = explosiveDevice;

        StageMapObject magicDevice = new StageMapObject();
        magicDevice.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE;
        magicDevice.objectName = "MagicDeviceTemp";
        comTemplate[magicDevice.objectClass] = magicDevice;

        StageMapObject manipulateTrap = new StageMapObject();
        manipulateTrap.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_MANIPULATE_TRAP;
        manipulateTrap.objectName = "ManipulateTrapTemp";
        comTemplate[manipulateTrap.objectClass] = manipulateTrap;

        StageMapObject durativeTrap = new StageMapObject();
        durativeTrap.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP;
        durativeTrap.objectName = "DurativeTrapTemp";
        comTemplate[durativeTrap.objectClass] = durativeTrap;

        StageMapObject campFire = new StageMapObject();
        campFire.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE;
        campFire.objectName = "CampFireTemp";
        comTemplate[campFire.objectClass] = campFire;

        // Each spawner template below is built the same way: set the spawner class and name,
        // attach the six feature entries, then append it to its family list. The list position is
        // what the random index in PutComponentInSlot selects, so order only decides which entry a
        // given draw maps to.
        skeletonSpawner = new List<StageMapObject>();
        StageMapObject skeleton1 = new StageMapObject();
        skeleton1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton1.objectName = "SkeletonSpawnerTemp";
        // SpawnMonster is stored as the string given and is never parsed or checked in this class.
        FeatureData sdKey10 = new FeatureData("SpawnMonster");
        sdKey10.dataContent = "0";
        skeleton1.featureData[sdKey10.dataKey] = sdKey10;
        // SpawnCount differs between templates: "3" here, "2" or "1" in some later ones.
        FeatureData sdKey11 = new FeatureData("SpawnCount");
        sdKey11.dataContent = "3";
        skeleton1.featureData[sdKey11.dataKey] = sdKey11;
        FeatureData sdKey12 = new FeatureData("SpawnSpeed");
        sdKey12.dataContent = "1";
        skeleton1.featureData[sdKey12.dataKey] = sdKey12;
        FeatureData sdKey13 = new FeatureData("SpawnTime");
        sdKey13.dataContent = "1";
        skeleton1.featureData[sdKey13.dataKey] = sdKey13;
        FeatureData sdKey14 = new FeatureData("MonsterStrategy");
        sdKey14.dataContent = "1";
        skeleton1.featureData[sdKey14.dataKey] = sdKey14;
        FeatureData sdKey15 = new FeatureData("MonsterActive");
        sdKey15.dataContent = "1";
        skeleton1.featureData[sdKey15.dataKey] = sdKey15;
        skeletonSpawner.Add(skeleton1);
        StageMapObject skeleton2 = new StageMapObject();
        skeleton2.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton2.objectName = "SkeletonSpawnerTemp";
        FeatureData sdKey20 = new FeatureData("SpawnMonster");
        sdKey20.dataContent = "1";
        skeleton2.featureData[sdKey20.dataKey] = sdKey20;
        FeatureData sdKey21 = new FeatureData("SpawnCount");
        sdKey21.dataContent = "3";
        skeleton2.featureData[sdKey21.dataKey] = sdKey21;
        FeatureData sdKey22 = new FeatureData("SpawnSpeed");
        sdKey22.dataContent = "1";
        skeleton2.featureData[sdKey22.dataKey] = sdKey22;
        FeatureData sdKey23 = new FeatureData("SpawnTime");
        sdKey23.dataContent = "1";
        skeleton2.featureData[sdKey23.dataKey] = sdKey23;
        FeatureData sdKey24 = new FeatureData("MonsterStrategy");
        sdKey24.dataContent = "1";
        skeleton2.featureData[sdKey24.dataKey] = sdKey24;
        FeatureData sdKey25 = new FeatureData("MonsterActive");
        sdKey25.dataContent = "1";
        skeleton2.featureData[sdKey25.dataKey] = sdKey25;
        skeletonSpawner.Add(skeleton2);
        StageMapObject skeleton3 = new StageMapObject();
        skeleton3.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton3.objectName = "SkeletonSpawnerTemp";
        FeatureData sdKey30 = new FeatureData("SpawnMonster");
        sdKey30.dataContent = "50";
        skeleton3.featureData[sdKey30.dataKey] = sdKey30;
        FeatureData sdKey31 = new FeatureData("SpawnCount");
        sdKey31.dataContent = "2";
        skeleton3.featureData[sdKey31.dataKey] = sdKey31;
        FeatureData sdKey32 = new FeatureData("SpawnSpeed");
        sdKey32.dataContent = "1";
        skeleton3.featureData[sdKey32.dataKey] = sdKey32;
        FeatureData sdKey33 = new FeatureData("SpawnTime");
        sdKey33.dataContent = "1";
        skeleton3.featureData[sdKey33.dataKey] = sdKey33;
        FeatureData sdKey34 = new FeatureData("MonsterStrategy");
        sdKey34.dataContent = "1";
        skeleton3.featureData[sdKey34.dataKey] = sdKey34;
        FeatureData sdKey35 = new FeatureData("MonsterActive");
        sdKey35.dataContent = "1";
        skeleton3.featureData[sdKey35.dataKey] = sdKey35;
        skeletonSpawner.Add(skeleton3);
        StageMapObject skeleton4 = new StageMapObject();
        skeleton4.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton4.objectName = "SkeletonSpawnerTemp";
        FeatureData sdKey40 = new FeatureData("SpawnMonster");
        sdKey40.dataContent = "51";
        skeleton4.featureData[sdKey40.dataKey] = sdKey40;
        FeatureData sdKey41 = new FeatureData("SpawnCount");
        sdKey41.dataContent = "2";
        skeleton4.featureData[sdKey41.dataKey] = sdKey41;
        FeatureData sdKey42 = new FeatureData("SpawnSpeed");
        sdKey42.dataContent = "1";
        skeleton4.featureData[sdKey42.dataKey] = sdKey42;
        FeatureData sdKey43 = new FeatureData("SpawnTime");
        sdKey43.dataContent = "1";
        skeleton4.featureData[sdKey43.dataKey] = sdKey43;
        FeatureData sdKey44 = new FeatureData("MonsterStrategy");
        sdKey44.dataContent = "1";
        skeleton4.featureData[sdKey44.dataKey] = sdKey44;
        FeatureData sdKey45 = new FeatureData("MonsterActive");
        sdKey45.dataContent = "1";
        skeleton4.featureData[sdKey45.dataKey] = sdKey45;
        skeletonSpawner.Add(skeleton4);
        StageMapObject skeleton5 = new StageMapObject();
        skeleton5.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton5.objectName = "SkeletonSpawnerTemp";
        FeatureData sdKey50 = new FeatureData("SpawnMonster");
        sdKey50.dataContent = "3";
        skeleton5.featureData[sdKey50.dataKey] = sdKey50;
        FeatureData sdKey51 = new FeatureData("SpawnCount");
        sdKey51.dataContent = "3";
        skeleton5.featureData[sdKey51.dataKey] = sdKey51;
        FeatureData sdKey52 = new FeatureData("SpawnSpeed");
        sdKey52.dataContent = "1";
        skeleton5.featureData[sdKey52.dataKey] = sdKey52;
        FeatureData sdKey53 = new FeatureData("SpawnTime");
        sdKey53.dataContent = "1";
        skeleton5.featureData[sdKey53.dataKey] = sdKey53;
        FeatureData sdKey54 = new FeatureData("MonsterStrategy");
        sdKey54.dataContent = "1";
        skeleton5.featureData[sdKey54.dataKey] = sdKey54;
        FeatureData sdKey55 = new FeatureData("MonsterActive");
        sdKey55.dataContent = "1";
        skeleton5.featureData[sdKey55.dataKey] = sdKey55;
        skeletonSpawner.Add(skeleton5);
        StageMapObject skeleton6 = new StageMapObject();
        skeleton6.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        skeleton6.objectName = "SkeletonSpawnerTemp";
        FeatureData sdKey60 = new FeatureData("SpawnMonster");
        sdKey60.dataContent = "2";
        skeleton6.featureData[sdKey60.dataKey] = sdKey60;
        FeatureData sdKey61 = new FeatureData("SpawnCount");
        sdKey61.dataContent = "3";
        skeleton6.featureData[sdKey61.dataKey] = sdKey61;
        FeatureData sdKey62 = new FeatureData("SpawnSpeed");
        sdKey62.dataContent = "1";
        skeleton6.featureData[sdKey62.dataKey] = sdKey62;
        FeatureData sdKey63 = new FeatureData("SpawnTime");
        sdKey63.dataContent = "1";
        skeleton6.featureData[sdKey63.dataKey] = sdKey63;
        FeatureData sdKey64 = new FeatureData("MonsterStrategy");
        sdKey64.dataContent = "1";
        skeleton6.featureData[sdKey64.dataKey] = sdKey64;
        FeatureData sdKey65 = new FeatureData("MonsterActive");
        sdKey65.dataContent = "1";
        skeleton6.featureData[sdKey65.dataKey] = sdKey65;
        skeletonSpawner.Add(skeleton6);
        goblinSpawner = new List<StageMapObject>();
        StageMapObject goblin1 = new StageMapObject();
        goblin1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin1.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey10 = new FeatureData("SpawnMonster");
        gbKey10.dataContent = "6";
        goblin1.featureData[gbKey10.dataKey] = gbKey10;
        FeatureData gbKey11 = new FeatureData("SpawnCount");
        gbKey11.dataContent = "3";
        goblin1.featureData[gbKey11.dataKey] = gbKey11;
        FeatureData gbKey12 = new FeatureData("SpawnSpeed");
        gbKey12.dataContent = "1";
        goblin1.featureData[gbKey12.dataKey] = gbKey12;
        FeatureData gbKey13 = new FeatureData("SpawnTime");
        gbKey13.dataContent = "1";
        goblin1.featureData[gbKey13.dataKey] = gbKey13;
        FeatureData gbKey14 = new FeatureData("MonsterStrategy");
        gbKey14.dataContent = "1";
        goblin1.featureData[gbKey14.dataKey] = gbKey14;
        FeatureData gbKey15 = new FeatureData("MonsterActive");
        gbKey15.dataContent = "1";
        goblin1.featureData[gbKey15.dataKey] = gbKey15;
        goblinSpawner.Add(goblin1);
        StageMapObject goblin2 = new StageMapObject();
        goblin2.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin2.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey20 = new FeatureData("SpawnMonster");
        gbKey20.dataContent = "7";
        goblin2.featureData[gbKey20.dataKey] = gbKey20;
        FeatureData gbKey21 = new FeatureData("SpawnCount");
        gbKey21.dataContent = "3";
        goblin2.featureData[gbKey21.dataKey] = gbKey21;
        FeatureData gbKey22 = new FeatureData("SpawnSpeed");
        gbKey22.dataContent = "1";
        goblin2.featureData[gbKey22.dataKey] = gbKey22;
        FeatureData gbKey23 = new FeatureData("SpawnTime");
        gbKey23.dataContent = "1";
        goblin2.featureData[gbKey23.dataKey] = gbKey23;
        FeatureData gbKey24 = new FeatureData("MonsterStrategy");
        gbKey24.dataContent = "1";
        goblin2.featureData[gbKey24.dataKey] = gbKey24;
        FeatureData gbKey25 = new FeatureData("MonsterActive");
        gbKey25.dataContent = "1";
        goblin2.featureData[gbKey25.dataKey] = gbKey25;
        goblinSpawner.Add(goblin2);
        StageMapObject goblin3 = new StageMapObject();
        goblin3.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin3.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey30 = new FeatureData("SpawnMonster");
        gbKey30.dataContent = "10";
        goblin3.featureData[gbKey30.dataKey] = gbKey30;
        FeatureData gbKey31 = new FeatureData("SpawnCount");
        gbKey31.dataContent = "3";
        goblin3.featureData[gbKey31.dataKey] = gbKey31;
        FeatureData gbKey32 = new FeatureData("SpawnSpeed");
        gbKey32.dataContent = "1";
        goblin3.featureData[gbKey32.dataKey] = gbKey32;
        FeatureData gbKey33 = new FeatureData("SpawnTime");
        gbKey33.dataContent = "1";
        goblin3.featureData[gbKey33.dataKey] = gbKey33;
        FeatureData gbKey34 = new FeatureData("MonsterStrategy");
        gbKey34.dataContent = "1";
        goblin3.featureData[gbKey34.dataKey] = gbKey34;
        FeatureData gbKey35 = new FeatureData("MonsterActive");
        gbKey35.dataContent = "1";
        goblin3.featureData[gbKey35.dataKey] = gbKey35;
        goblinSpawner.Add(goblin3);
        StageMapObject goblin4 = new StageMapObject();
        goblin4.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin4.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey40 = new FeatureData("SpawnMonster");
        gbKey40.dataContent = "11";
        goblin4.featureData[gbKey40.dataKey] = gbKey40;
        FeatureData gbKey41 = new FeatureData("SpawnCount");
        gbKey41.dataContent = "2";
        goblin4.featureData[gbKey41.dataKey] = gbKey41;
        FeatureData gbKey42 = new FeatureData("SpawnSpeed");
        gbKey42.dataContent = "1";
        goblin4.featureData[gbKey42.dataKey] = gbKey42;
        FeatureData gbKey43 = new FeatureData("SpawnTime");
        gbKey43.dataContent = "1";
        goblin4.featureData[gbKey43.dataKey] = gbKey43;
        FeatureData gbKey44 = new FeatureData("MonsterStrategy");
        gbKey44.dataContent = "1";
        goblin4.featureData[gbKey44.dataKey] = gbKey44;
        FeatureData gbKey45 = new FeatureData("MonsterActive");
        gbKey45.dataContent = "1";
        goblin4.featureData[gbKey45.dataKey] = gbKey45;
        goblinSpawner.Add(goblin4);
        StageMapObject goblin5 = new StageMapObject();
        goblin5.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin5.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey50 = new FeatureData("SpawnMonster");
        gbKey50.dataContent = "13";
        goblin5.featureData[gbKey50.dataKey] = gbKey50;
        FeatureData gbKey51 = new FeatureData("SpawnCount");
        gbKey51.dataContent = "2";
        goblin5.featureData[gbKey51.dataKey] = gbKey51;
        FeatureData gbKey52 = new FeatureData("SpawnSpeed");
        gbKey52.dataContent = "1";
        goblin5.featureData[gbKey52.dataKey] = gbKey52;
        FeatureData gbKey53 = new FeatureData("SpawnTime");
        gbKey53.dataContent = "1";
        goblin5.featureData[gbKey53.dataKey] = gbKey53;
        FeatureData gbKey54 = new FeatureData("MonsterStrategy");
        gbKey54.dataContent = "1";
        goblin5.featureData[gbKey54.dataKey] = gbKey54;
        FeatureData gbKey55 = new FeatureData("MonsterActive");
        gbKey55.dataContent = "1";
        goblin5.featureData[gbKey55.dataKey] = gbKey55;
        goblinSpawner.Add(goblin5);
        StageMapObject goblin6 = new StageMapObject();
        goblin6.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        goblin6.objectName = "GoblinSpawnerTemp";
        FeatureData gbKey60 = new FeatureData("SpawnMonster");
        gbKey60.dataContent = "14";
        goblin6.featureData[gbKey60.dataKey] = gbKey60;
        FeatureData gbKey61 = new FeatureData("SpawnCount");
        gbKey61.dataContent = "1";
        goblin6.featureData[gbKey61.dataKey] = gbKey61;
        FeatureData gbKey62 = new FeatureData("SpawnSpeed");
        gbKey62.dataContent = "1";
        goblin6.featureData[gbKey62.dataKey] = gbKey62;
        FeatureData gbKey63 = new FeatureData("SpawnTime");
        gbKey63.dataContent = "1";
        goblin6.featureData[gbKey63.dataKey] = gbKey63;
        FeatureData gbKey64 = new FeatureData("MonsterStrategy");
        gbKey64.dataContent = "1";
        goblin6.featureData[gbKey64.dataKey] = gbKey64;
        FeatureData gbKey65 = new FeatureData("MonsterActive");
        gbKey65.dataContent = "1";
        goblin6.featureData[gbKey65.dataKey] = gbKey65;
        goblinSpawner.Add(goblin6);
        ghoulSpawner = new List<StageMapObject>();
        StageMapObject ghoul1 = new StageMapObject();
        ghoul1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul1.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey10 = new FeatureData("SpawnMonster");
        ghKey10.dataContent = "16";
        ghoul1.featureData[ghKey10.dataKey] = ghKey10;
        FeatureData ghKey11 = new FeatureData("SpawnCount");
        ghKey11.dataContent = "3";
        ghoul1.featureData[ghKey11.dataKey] = ghKey11;
        FeatureData ghKey12 = new FeatureData("SpawnSpeed");
        ghKey12.dataContent = "1";
        ghoul1.featureData[ghKey12.dataKey] = ghKey12;
        FeatureData ghKey13 = new FeatureData("SpawnTime");
        ghKey13.dataContent = "1";
        ghoul1.featureData[ghKey13.dataKey] = ghKey13;
        FeatureData ghKey14 = new FeatureData("MonsterStrategy");
        ghKey14.dataContent = "1";
        ghoul1.featureData[ghKey14.dataKey] = ghKey14;
        FeatureData ghKey15 = new FeatureData("MonsterActive");
        ghKey15.dataContent = "1";
        ghoul1.featureData[ghKey15.dataKey] = ghKey15;
        ghoulSpawner.Add(ghoul1);
        StageMapObject ghoul2 = new StageMapObject();
        ghoul2.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul2.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey20 = new FeatureData("SpawnMonster");
        ghKey20.dataContent = "17";
        ghoul2.featureData[ghKey20.dataKey] = ghKey20;
        FeatureData ghKey21 = new FeatureData("SpawnCount");
        ghKey21.dataContent = "2";
        ghoul2.featureData[ghKey21.dataKey] = ghKey21;
        FeatureData ghKey22 = new FeatureData("SpawnSpeed");
        ghKey22.dataContent = "1";
        ghoul2.featureData[ghKey22.dataKey] = ghKey22;
        FeatureData ghKey23 = new FeatureData("SpawnTime");
        ghKey23.dataContent = "1";
        ghoul2.featureData[ghKey23.dataKey] = ghKey23;
        FeatureData ghKey24 = new FeatureData("MonsterStrategy");
        ghKey24.dataContent = "1";
        ghoul2.featureData[ghKey24.dataKey] = ghKey24;
        FeatureData ghKey25 = new FeatureData("MonsterActive");
        ghKey25.dataContent = "1";
        ghoul2.featureData[ghKey25.dataKey] = ghKey25;
        ghoulSpawner.Add(ghoul2);
        StageMapObject ghoul3 = new StageMapObject();
        ghoul3.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul3.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey30 = new FeatureData("SpawnMonster");
        ghKey30.dataContent = "18";
        ghoul3.featureData[ghKey30.dataKey] = ghKey30;
        FeatureData ghKey31 = new FeatureData("SpawnCount");
        ghKey31.dataContent = "2";
        ghoul3.featureData[ghKey31.dataKey] = ghKey31;
        FeatureData ghKey32 = new FeatureData("SpawnSpeed");
        ghKey32.dataContent = "1";
        ghoul3.featureData[ghKey32.dataKey] = ghKey32;
        FeatureData ghKey33 = new FeatureData("SpawnTime");
        ghKey33.dataContent = "1";
        ghoul3.featureData[ghKey33.dataKey] = ghKey33;
        FeatureData ghKey34 = new FeatureData("MonsterStrategy");
        ghKey34.dataContent = "1";
        ghoul3.featureData[ghKey34.dataKey] = ghKey34;
        FeatureData ghKey35 = new FeatureData("MonsterActive");
        ghKey35.dataContent = "1";
        ghoul3.featureData[ghKey35.dataKey] = ghKey35;
        ghoulSpawner.Add(ghoul3);
        StageMapObject ghoul4 = new StageMapObject();
        ghoul4.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul4.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey40 = new FeatureData("SpawnMonster");
        ghKey40.dataContent = "19";
        ghoul4.featureData[ghKey40.dataKey] = ghKey40;
        FeatureData ghKey41 = new FeatureData("SpawnCount");
        ghKey41.dataContent = "2";
        ghoul4.featureData[ghKey41.dataKey] = ghKey41;
        FeatureData ghKey42 = new FeatureData("SpawnSpeed");
        ghKey42.dataContent = "1";
        ghoul4.featureData[ghKey42.dataKey] = ghKey42;
        FeatureData ghKey43 = new FeatureData("SpawnTime");
        ghKey43.dataContent = "1";
        ghoul4.featureData[ghKey43.dataKey] = ghKey43;
        FeatureData ghKey44 = new FeatureData("MonsterStrategy");
        ghKey44.dataContent = "1";
        ghoul4.featureData[ghKey44.dataKey] = ghKey44;
        FeatureData ghKey45 = new FeatureData("MonsterActive");
        ghKey45.dataContent = "1";
        ghoul4.featureData[ghKey45.dataKey] = ghKey45;
        ghoulSpawner.Add(ghoul4);
        StageMapObject ghoul5 = new StageMapObject();
        ghoul5.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul5.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey50 = new FeatureData("SpawnMonster");
        ghKey50.dataContent = "52";
        ghoul5.featureData[ghKey50.dataKey] = ghKey50;
        FeatureData ghKey51 = new FeatureData("SpawnCount");
        ghKey51.dataContent = "2";
        ghoul5.featureData[ghKey51.dataKey] = ghKey51;
        FeatureData ghKey52 = new FeatureData("SpawnSpeed");
        ghKey52.dataContent = "1";
        ghoul5.featureData[ghKey52.dataKey] = ghKey52;
        FeatureData ghKey53 = new FeatureData("SpawnTime");
        ghKey53.dataContent = "1";
        ghoul5.featureData[ghKey53.dataKey] = ghKey53;
        FeatureData ghKey54 = new FeatureData("MonsterStrategy");
        ghKey54.dataContent = "1";
        ghoul5.featureData[ghKey54.dataKey] = ghKey54;
        FeatureData ghKey55 = new FeatureData("MonsterActive");
        ghKey55.dataContent = "1";
        ghoul5.featureData[ghKey55.dataKey] = ghKey55;
        ghoulSpawner.Add(ghoul5);
        StageMapObject ghoul6 = new StageMapObject();
        ghoul6.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul6.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey60 = new FeatureData("SpawnMonster");
        ghKey60.dataContent = "20";
        ghoul6.featureData[ghKey60.dataKey] = ghKey60;
        FeatureData ghKey61 = new FeatureData("SpawnCount");
        ghKey61.dataContent = "2";
        ghoul6.featureData[ghKey61.dataKey] = ghKey61;
        FeatureData ghKey62 = new FeatureData("SpawnSpeed");
        ghKey62.dataContent = "1";
        ghoul6.featureData[ghKey62.dataKey] = ghKey62;
        FeatureData ghKey63 = new FeatureData("SpawnTime");
        ghKey63.dataContent = "1";
        ghoul6.featureData[ghKey63.dataKey] = ghKey63;
        FeatureData ghKey64 = new FeatureData("MonsterStrategy");
        ghKey64.dataContent = "1";
        ghoul6.featureData[ghKey64.dataKey] = ghKey64;
        FeatureData ghKey65 = new FeatureData("MonsterActive");
        ghKey65.dataContent = "1";
        ghoul6.featureData[ghKey65.dataKey] = ghKey65;
        ghoulSpawner.Add(ghoul6);
        StageMapObject ghoul7 = new StageMapObject();
        ghoul7.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        ghoul7.objectName = "GhoulSpawnerTemp";
        FeatureData ghKey70 = new FeatureData("SpawnMonster");
        ghKey70.dataContent = "21";
        ghoul7.featureData[ghKey70.dataKey] = ghKey70;
        FeatureData ghKey71 = new FeatureData("SpawnCount");
        ghKey71.dataContent = "2";
        ghoul7.featureData[ghKey71.dataKey] = ghKey71;
        FeatureData ghKey72 = new FeatureData("SpawnSpeed");
        ghKey72.dataContent = "1";
        ghoul7.featureData[ghKey72.dataKey] = ghKey72;
        FeatureData ghKey73 = new FeatureData("SpawnTime");
        ghKey73.dataContent = "1";
        ghoul7.featureData[ghKey73.dataKey] = ghKey73;
        FeatureData ghKey74 = new FeatureData("MonsterStrategy");
        ghKey74.dataContent = "1";
        ghoul7.featureData[ghKey74.dataKey] = ghKey74;
        FeatureData ghKey75 = new FeatureData("MonsterActive");
        ghKey75.dataContent = "1";
        ghoul7.featureData[ghKey75.dataKey] = ghKey75;
        ghoulSpawner.Add(ghoul7);
        // A family with a single entry always yields that same template once the family is chosen.
        cerberusSpawner = new List<StageMapObject>();
        StageMapObject cerberus1 = new StageMapObject();
        cerberus1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        cerberus1.objectName = "CerberusSpawnerTemp";
        FeatureData cbKey10 = new FeatureData("SpawnMonster");
        cbKey10.dataContent = "23";
        cerberus1.featureData[cbKey10.dataKey] = cbKey10;
        FeatureData cbKey11 = new FeatureData("SpawnCount");
        cbKey11.dataContent = "1";
        cerberus1.featureData[cbKey11.dataKey] = cbKey11;
        FeatureData cbKey12 = new FeatureData("SpawnSpeed");
        cbKey12.dataContent = "1";
        cerberus1.featureData[cbKey12.dataKey] = cbKey12;
        FeatureData cbKey13 = new FeatureData("SpawnTime");
        cbKey13.dataContent = "1";
        cerberus1.featureData[cbKey13.dataKey] = cbKey13;
        FeatureData cbKey14 = new FeatureData("MonsterStrategy");
        cbKey14.dataContent = "1";
        cerberus1.featureData[cbKey14.dataKey] = cbKey14;
        FeatureData cbKey15 = new FeatureData("MonsterActive");
        cbKey15.dataContent = "1";
        cerberus1.featureData[cbKey15.dataKey] = cbKey15;
        cerberusSpawner.Add(cerberus1);
        lichSpawner = new List<StageMapObject>();
        StageMapObject lich1 = new StageMapObject();
        lich1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        lich1.objectName = "LichSpawnerTemp";
        FeatureData lichKey10 = new FeatureData("SpawnMonster");
        lichKey10.dataContent = "30";
        lich1.featureData[lichKey10.dataKey] = lichKey10;
        FeatureData lichKey11 = new FeatureData("SpawnCount");
        lichKey11.dataContent = "2";
        lich1.featureData[lichKey11.dataKey] = lichKey11;
        FeatureData lichKey12 = new FeatureData("SpawnSpeed");
        lichKey12.dataContent = "1";
        lich1.featureData[lichKey12.dataKey] = lichKey12;
        FeatureData lichKey13 = new FeatureData("SpawnTime");
        lichKey13.dataContent = "1";
        lich1.featureData[lichKey13.dataKey] = lichKey13;
        FeatureData lichKey14 = new FeatureData("MonsterStrategy");
        lichKey14.dataContent = "1";
        lich1.featureData[lichKey14.dataKey] = lichKey14;
        FeatureData lichKey15 = new FeatureData("MonsterActive");
        lichKey15.dataContent = "1";
        lich1.featureData[lichKey15.dataKey] = lichKey15;
        lichSpawner.Add(lich1);
        StageMapObject lich2 = new StageMapObject();
        lich2.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        lich2.objectName = "LichSpawnerTemp";
        FeatureData lichKey20 = new FeatureData("SpawnMonster");
        lichKey20.dataContent = "31";
        lich2.featureData[lichKey20.dataKey] = lichKey20;
        FeatureData lichKey21 = new FeatureData("SpawnCount");
        lichKey21.dataContent = "2";
        lich2.featureData[lichKey21.dataKey] = lichKey21;
        FeatureData lichKey22 = new FeatureData("SpawnSpeed");
        lichKey22.dataContent = "1";
        lich2.featureData[lichKey22.dataKey] = lichKey22;
        FeatureData lichKey23 = new FeatureData("SpawnTime");
        lichKey23.dataContent = "1";
        lich2.featureData[lichKey23.dataKey] = lichKey23;
        FeatureData lichKey24 = new FeatureData("MonsterStrategy");
        lichKey24.dataContent = "1";
        lich2.featureData[lichKey24.dataKey] = lichKey24;
        FeatureData lichKey25 = new FeatureData("MonsterActive");
        lichKey25.dataContent = "1";
        lich2.featureData[lichKey25.dataKey] = lichKey25;
        lichSpawner.Add(lich2);
        StageMapObject lich3 = new StageMapObject();
        lich3.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        lich3.objectName = "LichSpawnerTemp";
        FeatureData lichKey30 = new FeatureData("SpawnMonster");
        lichKey30.dataContent = "32";
        lich3.featureData[lichKey30.dataKey] = lichKey30;
        FeatureData lichKey31 = new FeatureData("SpawnCount");
        lichKey31.dataContent = "2";
        lich3.featureData[lichKey31.dataKey] = lichKey31;
        FeatureData lichKey32 = new FeatureData("SpawnSpeed");
        lichKey32.dataContent = "1";
        lich3.featureData[lichKey32.dataKey] = lichKey32;
        FeatureData lichKey33 = new FeatureData("SpawnTime");
        lichKey33.dataContent = "1";
        lich3.featureData[lichKey33.dataKey] = lichKey33;
        FeatureData lichKey34 = new FeatureData("MonsterStrategy");
        lichKey34.dataContent = "1";
        lich3.featureData[lichKey34.dataKey] = lichKey34;
        FeatureData lichKey35 = new FeatureData("MonsterActive");
        lichKey35.dataContent = "1";
        lich3.featureData[lichKey35.dataKey] = lichKey35;
        lichSpawner.Add(lich3);
        StageMapObject lich4 = new StageMapObject();
        lich4.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        lich4.objectName = "LichSpawnerTemp";
        FeatureData lichKey40 = new FeatureData("SpawnMonster");
        lichKey40.dataContent = "33";
        lich4.featureData[lichKey40.dataKey] = lichKey40;
        FeatureData lichKey41 = new FeatureData("SpawnCount");
        lichKey41.dataContent = "2";
        lich4.featureData[lichKey41.dataKey] = lichKey41;
        FeatureData lichKey42 = new FeatureData("SpawnSpeed");
        lichKey42.dataContent = "1";
        lich4.featureData[lichKey42.dataKey] = lichKey42;
        FeatureData lichKey43 = new FeatureData("SpawnTime");
        lichKey43.dataContent = "1";
        lich4.featureData[lichKey43.dataKey] = lichKey43;
        FeatureData lichKey44 = new FeatureData("MonsterStrategy");
        lichKey44.dataContent = "1";
        lich4.featureData[lichKey44.dataKey] = lichKey44;
        FeatureData lichKey45 = new FeatureData("MonsterActive");
        lichKey45.dataContent = "1";
        lich4.featureData[lichKey45.dataKey] = lichKey45;
        lichSpawner.Add(lich4);
        barlogSpawner = new List<StageMapObject>();
        StageMapObject barlog1 = new StageMapObject();
        barlog1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        barlog1.objectName = "LichSpawnerTemp";
        FeatureData barlog1Key10 = new FeatureData("SpawnMonster");
        barlog1Key10.dataContent = "34";
        barlog1.featureData[barlog1Key10.dataKey] = barlog1Key10;
        FeatureData barlog1Key11 = new FeatureData("SpawnCount");
        barlog1Key11.dataContent = "1";
        barlog1.featureData[barlog1Key11.dataKey] = barlog1Key11;
        FeatureData barlog1Key12 = new FeatureData("SpawnSpeed");
        barlog1Key12.dataContent = "1";
        barlog1.featureData[barlog1Key12.dataKey] = barlog1Key12;
        FeatureData barlog1Key13 = new FeatureData("SpawnTime");
        barlog1Key13.dataContent = "1";
        barlog1.featureData[barlog1Key13.dataKey] = barlog1Key13;
        FeatureData barlog1Key14 = new FeatureData("MonsterStrategy");
        barlog1Key14.dataContent = "1";
        barlog1.featureData[barlog1Key14.dataKey] = barlog1Key14;
        FeatureData barlog1Key15 = new FeatureData("MonsterActive");
        barlog1Key15.dataContent = "1";
        barlog1.featureData[barlog1Key15.dataKey] = barlog1Key15;
        barlogSpawner.Add(barlog1);
        abyssSpawner = new List<StageMapObject>();
        StageMapObject abyss1 = new StageMapObject();
        abyss1.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        abyss1.objectName = "AbyssSpawnerTemp";
        FeatureData abyss1key10 = new FeatureData("SpawnMonster");
        abyss1key10.dataContent = "46";
        abyss1.featureData[abyss1key10.dataKey] = abyss1key10;
        FeatureData abyss1key11 = new FeatureData("SpawnCount");
        abyss1key11.dataContent = "1";
        abyss1.featureData[abyss1key11.dataKey] = abyss1key11;
        FeatureData abyss1key12 = new FeatureData("SpawnSpeed");
        abyss1key12.dataContent = "1";
        abyss1.featureData[abyss1key12.dataKey] = abyss1key12;
        FeatureData abyss1key13 = new FeatureData("SpawnTime");
        abyss1key13.dataContent = "1";
        abyss1.featureData[abyss1key13.dataKey] = abyss1key13;
        FeatureData abyss1key14 = new FeatureData("MonsterStrategy");
        abyss1key14.dataContent = "1";
        abyss1.featureData[abyss1key14.dataKey] = abyss1key14;
        FeatureData abyss1key15 = new FeatureData("MonsterActive");
        abyss1key15.dataContent = "1";
        abyss1.featureData[abyss1key15.dataKey] = abyss1key15;
        abyssSpawner.Add(abyss1);
        StageMapObject abyss2 = new StageMapObject();
        abyss2.objectClass = StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER;
        abyss2.objectName = "AbyssSpawnerTemp";
        FeatureData abyss2key10 = new FeatureData("SpawnMonster");
        abyss2key10.dataContent = "41";
        abyss2.featureData[abyss2key10.dataKey] = abyss2key10;
        FeatureData abyss2key11 = new FeatureData("SpawnCount");
        abyss2key11.dataContent = "1";
        abyss2.featureData[abyss2key11.dataKey] = abyss2key11;
        FeatureData abyss2key12 = new FeatureData("SpawnSpeed");
        abyss2key12.dataContent = "1";
        abyss2.featureData[abyss2key12.dataKey] = abyss2key12;
        FeatureData abyss2key13 = new FeatureData("SpawnTime");
        abyss2key13.dataContent = "1";
        abyss2.featureData[abyss2key13.dataKey] = abyss2key13;
        FeatureData abyss2key14 = new FeatureData("MonsterStrategy");
        abyss2key14.dataContent = "1";
        abyss2.featureData[abyss2key14.dataKey] = abyss2key14;
        FeatureData abyss2key15 = new FeatureData("MonsterActive");
        abyss2key15.dataContent = "1";
        abyss2.featureData[abyss2key15.dataKey] = abyss2key15;
        abyssSpawner.Add(abyss2);
    }

    /// <summary>
    /// Replaces mapData and rebuilds mapObjectCoords from it, as LoadMap does.
    /// </summary>
    public void LoadMapFromJson(string json){
        // Uses Newtonsoft.Json with default settings. If the result is null, CompileMapObjects
        // only clears the index. Unlike LoadMap, nothing is logged.
        mapData = Newtonsoft.Json.JsonConvert.DeserializeObject<StageMapData>(json);
        CompileMapObjects();
    }

    /// <summary>
    /// The index is rebuilt before logging, so queries made right after this call see the new
    /// objects. The notice reports stage type, identifier and object count.
    /// </summary>
    public void LoadMap(StageMapData data){
        mapData = data;
        CompileMapObjects();
        LogUtils.LogNotice(string.Format("Stage map set: {0} {1}, {2} objects", data.stageType, data.stageIdentifier, data.mapObjects.Count));
    }

    /// <summary>
    /// Pulls a world point inside stageMapRect, keeping a clearance of r. The left and bottom
    /// margins are 2 + r; the right and top margins are only r. Example with leftEdge -10,
    /// rightEdge 11 and r 0.5: x = -9 becomes -7.5 and x = 11.2 becomes 10.5. Checks run left,
    /// bottom, right, top, so on a rect narrower than its margins the right or top clamp wins.
    /// </summary>
    public Vector2 ClampPointWithinMap(Vector2 point, float r = 0.5f){
        if(point.x<(mapData.stageMapRect.leftEdge + 2 + r)){
            point.x = mapData.stageMapRect.leftEdge + 2 + r;
        }
        if(point.y<(mapData.stageMapRect.botEdge + 2 + r)){
            point.y = mapData.stageMapRect.botEdge + 2 + r;
        }
        if(point.x>(mapData.stageMapRect.rightEdge - r)){
            point.x = mapData.stageMapRect.rightEdge - r;
        }
        if(point.y>(mapData.stageMapRect.topEdge - r)){
            point.y = mapData.stageMapRect.topEdge - r;
        }
        return point;
    }

    /// <summary>
    /// Snaps a point to a grid cell offset by r; r 0.5 gives the cell centre. If the floored cell
    /// is open it is used: (3.7, -1.2) floors to (3,-2) and returns (3.5,-1.5). If it is blocked,
    /// the 3x3 neighbourhood is scanned with x outer and y inner, each from -1 to 1, and the first
    /// open cell wins.
    /// </summary>
    public Vector2 ClampPointWithGrid(Vector2 point, float r = 0.5f){
        int xCoord = Mathf.FloorToInt(point.x);
        int yCoord = Mathf.FloorToInt(point.y);
        if(CheckMapPhysic(xCoord, yCoord)){
            for(int x = -1;x<=1;x++){
                for(int y=-1;y<=1;y++){
                    // Offset (0,0) is visited too, but that cell is already known to be blocked,
                    // so it never matches.
                    if(!CheckMapPhysic(xCoord+x, yCoord+y)){
                        point.x = xCoord+x;
                        point.y = yCoord+y;
                        point += Vector2.one*r;
                        return point;
                   }
                }
            }
            // Reached only when all nine cells are blocked. The blocked cell itself is then
            // returned, snapped the same way.
            point.x = xCoord;
            point.y = yCoord;
            point += Vector2.one*r;
            return point;

        }else{
            point.x = xCoord;
            point.y = yCoord;
            point += Vector2.one*r;
            return point;
        }
    }

    /// <summary>
    /// Moves a point off a cell that holds a placed object. Only the four diagonal neighbours are
    /// tried, in the order (-1,-1), (-1,1), (1,-1), (1,1), and a neighbour qualifies only if it has
    /// neither terrain nor an object. If the cell holds no object, or no diagonal qualifies, the
    /// original point is returned unchanged, not snapped.
    /// </summary>
    public Vector2 AvoidStageObject(Vector2 point, float r = 0.5f){
        int xCoord = Mathf.FloorToInt(point.x);
        int yCoord = Mathf.FloorToInt(point.y);
        if(CheckMapObject(xCoord, yCoord)){
            for(int x = -1;x<=1;x++){
                for(int y=-1;y<=1;y++){
                    if((x !=0 && y !=0) && (!CheckMapPhysic(xCoord+x, yCoord+y) && !CheckMapObject(xCoord+x, yCoord+y))){
                        return new Vector2(xCoord+x, yCoord + y) + Vector2.one*r;
                    }
                }
            }
        }
        return point;
    }

    /// <summary>
    /// True means blocked. Anything outside leftEdge &lt; x &lt; rightEdge and botEdge+1 &lt; y
    /// &lt; topEdge-1 counts as blocked; with leftEdge -10 and rightEdge 11, only x from -9 to 10
    /// can be open. Inside those bounds, the answer is whether the structure layer has a cell at
    /// (x,y). A map with no structure-type layer reports every interior cell open.
    /// </summary>
    private bool CheckMapPhysic(int x, int y){
        if(x<mapData.stageMapRect.rightEdge
        && x>mapData.stageMapRect.leftEdge
        && y<mapData.stageMapRect.topEdge - 1
        && y>mapData.stageMapRect.botEdge + 1){
            // Returns at the first structure-type layer in index order, so a later layer of the
            // same type is not consulted.
            for(int i=0;i<mapData.mapLayers.Count;i++){
                if(mapData.mapLayers[i].layerType == StageMapLayer.MapLayerType.MapStructureLayer){
                    string cellID = StageMapCell.CompileID(x, y);
                    return mapData.mapLayers[i].layerCells.ContainsKey(cellID);
                }
            }
            return false;
        }else{
            return true;
        }
    }

    /// <summary>
    /// Exact, case-sensitive match. Generated maps are typed Tiny, Small, Medium or Large, so only
    /// a loaded map can return true.
    /// </summary>
    public bool IsCurrentGuideStage(){
        return mapData.stageType == "Guide";
    }

    /// <summary>
    /// Pairs a NaviUnit id with an extra cost that CostComparer adds to that unit's uCost.
    /// </summary>
    public struct CompareUnit{
        
        public string id;
        public float cost;
        public CompareUnit(string id, float cost){
            this.id = id;
            this.cost = cost;
        } 
    }

    /// <summary>
    /// Grid node holding integer coordinates, a cost, a value and a parentUnit reference that
    /// chains nodes together.
    /// </summary>
    public class NaviUnit {

        public int xCoord;
        public int yCoord;
        public float uCost;
        public int uValue;
        public NaviUnit parentUnit;

        /// <summary>
        /// Formatted as "[x,y]", for example "[3,-2]". CostComparer looks ids up in its dictionary,
        /// so that dictionary must be keyed with this same form.
        /// </summary>
        public string id{
            get{
                return string.Format("[{0},{1}]", xCoord, yCoord);
            }
        }

        public NaviUnit(int x, int y){
            xCoord = x;
            yCoord = y;
        }
    }
    /// <summary>
    /// Orders CompareUnits by the uCost of the matching NaviUnit in checkSet plus the unit's own
    /// cost. It returns 1 when the first total is smaller, so a sort using it puts larger totals
    /// first. Every id compared must already be in checkSet, or the dictionary indexer throws
    /// KeyNotFoundException. The dictionary reference is kept, so later changes to it affect later
    /// comparisons.
    /// </summary>
    public class CostComparer : IComparer<CompareUnit>{

        private Dictionary<string, NaviUnit> checkSet;
        public CostComparer(Dictionary<string, NaviUnit> set){
            checkSet = set;
        }
        /// <summary>
        /// Example: x with uCost 2 and cost 3 (total 5) against y with total 4 returns -1, which
        /// places x before y.
        /// </summary>
        public int Compare(CompareUnit x, CompareUnit y){
            float cax = (checkSet[x.id].uCost + x.cost);
            float cay = (checkSet[y.id].uCost + y.cost);
            if(cax < cay){
                return 1;
            }else if(cax > cay){
                return -1;
            }else{
                return 0;
            }
        }
    }

	/// <summary>
	/// Floors both points to integer cells, so (2.9, -0.1) becomes (2, -1). Negative fractions go
	/// toward negative infinity, not toward zero.
	/// </summary>
	public PathFindingRequest GetRequest(Vector2 start, Vector2 finish){
		return new PathFindingRequest(Mathf.FloorToInt(start.x), Mathf.FloorToInt(start.y), 
			Mathf.FloorToInt(finish.x), Mathf.FloorToInt(finish.y));
	}

    /// <summary>
    /// Answers from mapObjectCoords alone, so it only sees objects once CompileMapObjects or
    /// generation has indexed them. Any object counts, whether it blocks or not.
    /// </summary>
    public bool CheckMapObject(int x, int y){
    	string strID = GetStringID(x, y);
    	if(mapObjectCoords.ContainsKey(strID)){
    		return true;
    	}else{
    		return false;
    	}
    }

    /// <summary>
    /// Resolves the identifier stored for the cell back to mapData.mapObjects, then lets
    /// StageMapObjectConfigs.CheckBlockObject decide by objectClass. This depends on the index
    /// holding identifiers that are keys of mapObjects.
    /// </summary>
    private bool CheckBlockObject(int x, int y){
    	string strID = GetStringID(x, y);
    	if(mapObjectCoords.ContainsKey(strID)){
    		return StageMapObjectConfigs.CheckBlockObject(mapData.mapObjects[mapObjectCoords[strID]].objectClass);
    	}else{
    		return false;
    	}
    }

    /// <summary>
    /// A position is blocked if its floored cell is terrain, which includes everything
    /// CheckMapPhysic treats as out of bounds, or holds an object whose class blocks. Non-blocking
    /// objects do not stop it.
    /// </summary>
    public bool CheckFlashBlock(Vector2 pos){
    	int xCoord = Mathf.FloorToInt(pos.x);
    	int yCoord = Mathf.FloorToInt(pos.y);
    	return CheckMapPhysic(xCoord, yCoord) || CheckBlockObject(xCoord, yCoord);
    }

    /// <summary>
    /// Rebuilds the index from scratch, so no entries from the previous map survive. Each object is
    /// filed under the floor of its position: (4.5, -0.5) goes to "(4,-1)". When two objects floor
    /// to the same cell, the one enumerated later keeps the entry. objectIdentifier is stored
    /// rather than the dictionary key, so CheckBlockObject needs the two to agree.
    /// </summary>
    private void CompileMapObjects(){
    	mapObjectCoords.Clear();
    	if(mapData != null && mapData.mapObjects != null){
	    	foreach(int ID in mapData.mapObjects.Keys){
	    		StageMapObject obj = mapData.mapObjects[ID];
	    		int xCoord = Mathf.FloorToInt(obj.objectPosition.x);
	    		int yCoord = Mathf.FloorToInt(obj.objectPosition.y);
	    		mapObjectCoords[GetStringID(xCoord, yCoord)] = obj.objectIdentifier;
	    	}
        }
    }

    /// <summary>
    /// Format is "(x,y)" with no spaces. Every read and write of mapObjectCoords goes through this
    /// method, which keeps the keys consistent.
    /// </summary>
    private string GetStringID(int x, int y){
    	return string.Format("({0},{1})", x, y);
    }

    /// <summary>
    /// Coroutine that replaces mapData with a new random stage. It yields between phases, and
    /// through GenerateStageComponents once per column, so the caller must run it to the end (for
    /// example with Unity's StartCoroutine) before the map is complete.
    /// </summary>
    public System.Collections.IEnumerator RandomGenerateStageMap(){
        int stageWidth = 16;
        int stageHeight = 16;
        // Drawn before the new map is built and passed to DecorateMapByType. Any value outside 0
        // to 3 would select its default tile set.
        int decoType = NumberUtils.RandomInteger(3, 0);
        mapData = new StageMapData();
        mapData.stageTarget = "Clear";
        // One draw is split at 0.2, 0.7 and 0.9 to choose the size class. A draw of 0.65 gives
        // Small; 0.95 gives Large.
        float typeProb = NumberUtils.RandomFloat(1, 0);
        int mapType;

        if(typeProb < 0.2f){
            mapType = 0;
        }else if(typeProb < 0.7f){
            mapType = 1; 
        }else if(typeProb < 0.9f){
            mapType = 2;
        }else{
            mapType = 3;
        }

        // Width and height are drawn separately within each class's bounds, so stages need not be
        // square. The class name stored in stageType later sets the spawner cap in
        // GetSpawnerCountByType.
        switch(mapType){
            case 0:
                mapData.stageType = "Tiny";
                stageWidth = NumberUtils.RandomInteger(22, 16);
                stageHeight = NumberUtils.RandomInteger(22, 16);
                break;

            case 1:
                mapData.stageType = "Small";
                stageWidth = NumberUtils.RandomInteger(32, 24);
                stageHeight = NumberUtils.RandomInteger(32, 24);
                break;

            case 2:
                mapData.stageType = "Medium";
                stageWidth = NumberUtils.RandomInteger(44, 36);
                stageHeight = NumberUtils.RandomInteger(44, 36);
                break;

            case 3:
                mapData.stageType = "Large";
                stageWidth = NumberUtils.RandomInteger(56, 48);
                stageHeight = NumberUtils.RandomInteger(56, 48);
                break;
        }

        // The layers must exist before the structure pass writes into them. UpdateMapRect must
        // follow that pass, because DecorateMapByType and GenerateStageComponents iterate over
        // stageMapRect.
        mapData.InitMapLayers();
        GenerateStagePhyStructure(stageWidth, stageHeight);
        yield return null;
        mapData.UpdateMapRect();
        DecorateMapByType(decoType);
        yield return null;
        // The index still holds the previous map's cells. Clearing it keeps the component scan
        // from treating those cells as occupied.
        mapObjectCoords.Clear();
        // Yielding the nested enumerator makes Unity run GenerateStageComponents to completion
        // before this coroutine ends.
        yield return GenerateStageComponents();
    }

    /// <summary>
    /// Builds the wall layout in the structure layer in steps: random fill, a solid border ring,
    /// five smoothing passes, an extra row above and below, marking wall cells with tValue 0 or 5,
    /// and a final cleanup. A cell present in the layer is wall; an absent cell is open floor.
    /// </summary>
    private void GenerateStagePhyStructure(int width, int height){

        StageMapLayer layer = mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer];
        // The edges centre the area on the origin. Width 24 gives wRange 12, leftEdge -10 and
        // rightEdge 11. Height 25 gives hRange 12, botEdge -11 and topEdge 11, while height 24
        // gives botEdge -10.
        int wRange = width/2;
        int hRange = height/2;
        int leftEdge;
        int rightEdge;

        if(width%2 == 0){
            leftEdge = -wRange+2;
            rightEdge = wRange-1;
        }else{
            leftEdge = -wRange+2;
            rightEdge = wRange-1;
        }

        int botEdge;
        int topEdge;

        if(height%2 == 0){
            botEdge = -hRange+2;
            topEdge = hRange-1;
        }else{
            botEdge = -hRange+1;
            topEdge = hRange-1;
        }

        // An interior cell becomes a whole wall (tValue 0) when its draw is at least 0.7.
        for(int x = leftEdge;x<=rightEdge;x++){
            for(int y = botEdge;y<=topEdge;y++){
                float cellProb = NumberUtils.RandomFloat(1, 0);
                    if(cellProb >= 0.7f){
                        StageMapCell cell = new StageMapCell(x, y, 0);
                        layer.layerCells[cell.GetIndentifier()] = cell;
                    }
            }
        }

        // The ring one cell outside the interior is always wall: rows first, including corners,
        // then columns. Smoothing near the edge counts these cells as wall neighbours.
        for(int x = leftEdge-1;x<=rightEdge+1;x++){
            StageMapCell cell3 = new StageMapCell(x, botEdge-1, 0);
            StageMapCell cell4 = new StageMapCell(x, topEdge+1, 0);
            layer.layerCells[cell3.GetIndentifier()] = cell3;
            layer.layerCells[cell4.GetIndentifier()] = cell4;
        }

        for(int y = botEdge;y<=topEdge;y++){
            StageMapCell cell1 = new StageMapCell(leftEdge-1, y, 0);
            StageMapCell cell2 = new StageMapCell(rightEdge+1, y, 0);
            layer.layerCells[cell1.GetIndentifier()] = cell1;
            layer.layerCells[cell2.GetIndentifier()] = cell2;
        }

        // Five smoothing passes update the layer in place, so cells visited later in a pass
        // already see earlier changes. A wall with fewer than 3 wall neighbours is cleared, and an
        // open cell with 5 or more becomes wall. An isolated wall with 2 neighbours vanishes; an
        // open cell with 3 or 4 stays open. Only interior cells change; the ring is never touched.
        for(int i=0;i<5;i++){
            for(int x = leftEdge;x<=rightEdge;x++){
                for(int y = botEdge;y<=topEdge;y++){
                    int weight = CountWallInRange(x, y, 1);
                    string cellStr = StageMapCell.CompileID(x,y);
                    if(layer.layerCells.ContainsKey(cellStr)){
                        if(weight < 3){
                            layer.layerCells.Remove(cellStr);
                        }
                    }else{
                        if(weight >= 5){
                            StageMapCell eCell = new StageMapCell(x,y, 0);
                            layer.layerCells[eCell.GetIndentifier()] = eCell;
                        }
                    }
                }
            }
        }

        // Adds a second outer row above and below. The bottom row gets tValue 5, which
        // CheckHalfWall matches, instead of 0.
        for(int x = leftEdge-1;x<=rightEdge+1;x++){

            StageMapCell cell1 = new StageMapCell(x, topEdge+2, 0);
            StageMapCell cell2 = new StageMapCell(x, botEdge-2, 5);
            layer.layerCells[cell1.GetIndentifier()] = cell1;
            layer.layerCells[cell2.GetIndentifier()] = cell2;

        }

        // Marks walls by their vertical neighbours, scanning each column from the bottom border
        // row up to the top border row. A tValue 0 wall with nothing above or below either grows a
        // tValue 0 wall above itself and turns 5, or is removed, split on one draw at 0.5. A wall
        // with a cell above and open space below turns 5. Walls with a cell below keep their
        // value.
        for(int x = leftEdge;x<=rightEdge;x++){
            for(int y = botEdge-1;y<=topEdge+1;y++){
                string curID = StageMapCell.CompileID(x, y);
                // The top border row always has the added row above it, so its cells over open
                // floor turn 5. The bottom border row always has the added row below it, so it
                // stays 0.
                if(layer.layerCells.ContainsKey(curID) && layer.layerCells[curID].tValue == 0){

                    int upY = y +1;
                    int botY = y - 1;

                    string uID = StageMapCell.CompileID(x, upY);
                    string vID = StageMapCell.CompileID(x, botY);

                    if(!layer.layerCells.ContainsKey(uID) && !layer.layerCells.ContainsKey(vID)){

                        // A wall added above is visited next in the same column. It has a wall
                        // below it, so neither branch applies and it stays 0. A lone wall at (2,0)
                        // can thus end as tValue 5 at (2,0) with tValue 0 at (2,1).
                        if(NumberUtils.RandomFloat(1, 0) >= 0.5f){
                            StageMapCell vCell = new StageMapCell(x, upY, 0);
                            layer.layerCells[vCell.GetIndentifier()] = vCell;
                            layer.layerCells[curID].tValue = 5;
                        }else{
                            layer.layerCells.Remove(curID);
                        }

                    }else if(layer.layerCells.ContainsKey(uID) && !layer.layerCells.ContainsKey(vID)){
                        layer.layerCells[curID].tValue = 5;
                    }
                }

            }
        }

        // Cleanup: a tValue 0 wall with open space above is removed if either upper diagonal
        // neighbour is a tValue 5 wall. Cells are removed during the scan, so later checks in the
        // same pass see those removals.
        for(int x = leftEdge;x<=rightEdge;x++){
            for(int y = botEdge;y<=topEdge;y++){
                string curID = StageMapCell.CompileID(x, y);
                if(CheckWholeWall(x, y)){
                    if(!CheckMapWall(x, y+1)){
                        if(CheckHalfWall(x-1, y+1) || CheckHalfWall(x+1, y+1)){
                            layer.layerCells.Remove(curID);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// True only for an existing structure-layer cell with tValue 5. An absent cell gives false.
    /// </summary>
    private bool CheckHalfWall(int x, int y){
        string cellID = StageMapCell.CompileID(x, y);
        if(mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells.ContainsKey(cellID) && mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells[cellID].tValue == 5){
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for an existing structure-layer cell with tValue 0. An absent cell gives false.
    /// </summary>
    private bool CheckWholeWall(int x, int y){
        string cellID = StageMapCell.CompileID(x, y);
        if(mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells.ContainsKey(cellID) && mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells[cellID].tValue == 0){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts walls in the (2r+1) by (2r+1) square around (px,py), leaving out the centre, so r 1
    /// gives 0 to 8. Coordinates with no cell count as open, so no bounds check is needed.
    /// </summary>
    private int CountWallInRange(int px, int py, int r){
        int count = 0;
        for(int x = -r;x<=r;x++){
            for(int y = -r;y<=r;y++){
                if(x != 0 || y != 0){
                    if(CheckMapWall(px+x, py+y)){
                        count ++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Any present cell counts as wall, whatever its tValue. Unlike CheckMapPhysic there is no
    /// bounds test, so coordinates outside the map read as open.
    /// </summary>
    private bool CheckMapWall(int x, int y){
        string cellID = StageMapCell.CompileID(x, y);
        return mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells.ContainsKey(cellID);
    }

    /// <summary>
    /// Writes visual tiles for every cell of stageMapRect, bounds included. Wall cells go to the
    /// object layer through PutWallTile; open cells go to the background layer through
    /// PutFloorTile. type chooses a set of tile codes and variant chances, and the codes are
    /// written into the cells unchanged. A type outside 0 to 3 uses code 0 everywhere with chance
    /// 1.0.
    /// </summary>
    public void DecorateMapByType(int type){
        int frontTileType;
        int backTileType;
        int fBrickTile;
        int bBrickTile;
        int[] backTiles;
        int[] frontTiles;
        float backProb;
        float frontProb;

        switch(type){
            case 0:
                frontTileType = 26;
                backTileType = 13;
                bBrickTile = 29;
                fBrickTile = 31;
                backTiles = new int[2]{14, 15};
                frontTiles = new int[1]{30};
                backProb = 0.35f;
                frontProb = 0.5f;
                break;

            case 1:
                frontTileType = 27;
                backTileType = 16;
                bBrickTile = 32;
                fBrickTile = 35;
                backTiles = new int[4]{17, 18, 19, 20};
                frontTiles = new int[2]{33, 34};
                backProb = 0.30f;
                frontProb = 0.25f;
                break;

            case 2:
                frontTileType = 28;
                backTileType = 21;
                bBrickTile = 36;
                fBrickTile = 38;
                backTiles = new int[4]{22, 23, 24, 25};
                frontTiles = new int[1]{37};
                backProb = 0.75f;
                frontProb = 0.5f;
                break;

            case 3:
                frontTileType = 28;
                backTileType = 21;
                bBrickTile = 39;
                fBrickTile = 42;
                backTiles = new int[4]{22, 23, 24, 25};
                frontTiles = new int[2]{40, 41};
                backProb = 0.30f;
                frontProb = 0.25f;
                break;

            default:
                frontTileType = 0;
                backTileType = 0;
                bBrickTile = 0;
                fBrickTile = 0;
                backTiles = new int[1]{0};
                frontTiles = new int[1]{0};
                backProb = 1.0f;
                frontProb = 1.0f;
                break;
        }

        // These bounds come from UpdateMapRect, so that call must already have run on the new
        // structure.
        int xLeft = mapData.stageMapRect.leftEdge;
        int xRight = mapData.stageMapRect.rightEdge;
        int yBot = mapData.stageMapRect.botEdge;
        int yTop = mapData.stageMapRect.topEdge;

        for(int x=xLeft;x<=xRight;x++){
            for(int y=yBot;y<=yTop;y++){

                if(CheckMapWall(x, y)){
                    // Arguments: whole-wall base bBrickTile, tile for other walls fBrickTile,
                    // variants frontTiles chosen at frontProb.
                    PutWallTile(x, y, bBrickTile, fBrickTile, frontTiles, frontProb);
                }else{
                    // Arguments: open base backTileType, tile next to a wall frontTileType,
                    // variants backTiles chosen at backProb.
                    PutFloorTile(x, y, backTileType, frontTileType,backTiles, backProb);
                }

            }
        }

    }

    /// <summary>
    /// A tile is placed only when the cell to the left is still inside the rect, so the leftEdge
    /// column gets no floor tile. A cell with a wall to its left takes fs. Otherwise it takes fb,
    /// replaced with chance p by a random entry of fv. In set 0, a floor right of a wall gets 26;
    /// other floors get 13, or 14 or 15 with chance 0.35.
    /// </summary>
    private void PutFloorTile(int x, int y, int fb, int fs, int[] fv, float p){
        if(x-1>=mapData.stageMapRect.leftEdge){
            if(CheckMapWall(x-1, y)){
                StageMapCell cell = new StageMapCell(x, y, fs);
                mapData.mapLayers[StageMapLayer.MapLayerType.MapBGLayer].layerCells[cell.GetIndentifier()] = cell;
            }else{
                StageMapCell cell = new StageMapCell(x, y, fb);
                if(NumberUtils.RandomFloat(1, 0) <= p){
                    // Bounds fv.Length-1 and 0 let the draw serve directly as an array index. A
                    // one-element array passes 0 and 0.
                    int backChoice = NumberUtils.RandomInteger(fv.Length-1, 0);
                    cell.tValue = fv[backChoice];
                }
                mapData.mapLayers[StageMapLayer.MapLayerType.MapBGLayer].layerCells[cell.GetIndentifier()] = cell;
            }
        }
    }

    /// <summary>
    /// Indexes the structure layer directly, so it must only be called for cells that exist there;
    /// DecorateMapByType ensures this with CheckMapWall. A tValue 0 wall gets wb, replaced with
    /// chance p by an entry of wv. Any other value, such as 5, gets wd. Both cases write to the
    /// object layer.
    /// </summary>
    private void PutWallTile(int x, int y, int wb, int wd, int[] wv, float p){
        if(mapData.mapLayers[StageMapLayer.MapLayerType.MapStructureLayer].layerCells[StageMapCell.CompileID(x, y)].tValue == 0){
            StageMapCell cell = new StageMapCell(x, y, wb);
            if(NumberUtils.RandomFloat(1, 0) <= p){
                int backChoice = NumberUtils.RandomInteger(wv.Length-1, 0);
                cell.tValue = wv[backChoice];
            }
            mapData.mapLayers[StageMapLayer.MapLayerType.MapObjectLayer].layerCells[cell.GetIndentifier()] = cell;
        }else{
            StageMapCell cell = new StageMapCell(x, y, wd);
            mapData.mapLayers[StageMapLayer.MapLayerType.MapObjectLayer].layerCells[cell.GetIndentifier()] = cell;
        }
    }

    //***********************
    //Generate Stage Objects*
    //***********************
    private const float playerProbIncre = 0.05f;
    /// <summary>
    /// spawnerProbIncre is both the starting and the reset value of enemySpawnerProb and its step
    /// after each miss, so three misses in a row raise the chance to 1.0.
    /// </summary>
    private const float spawnerProbIncre = 0.25f;
    /// <summary>
    /// The player spawner and exit both start at 0.25 and gain 0.05 per miss, reaching about 1.0
    /// after 15 misses. Both are very likely placed if the map has enough free cells.
    /// </summary>
    private const float exitProbIncre = 0.05f;

    /// <summary>
    /// Scans the interior column by column, bottom to top, yielding after each column. It places at
    /// most one object in each open, unoccupied cell. Until placed, the player spawner is tried
    /// first and then the exit; a cell that receives either skips everything else. Otherwise
    /// CheckComponentSlot lists candidate types and PutComponentInSlot may place one. Identifiers
    /// start at 0 and follow placement order.
    /// </summary>
    private System.Collections.IEnumerator GenerateStageComponents(){
        
        maxSpawnerCount = GetSpawnerCountByType();
        enemySpawnerCount = 0;
        componentIdentifier = 0;
        enemySpawnerProb = spawnerProbIncre;

        float playerProb = 0.25f;
        bool playerGenerated = false;
        float exitProb = 0.25f;
        bool exitGenerated = false;

        // These bounds match exactly the region CheckMapPhysic can report as open, so no scanned
        // cell is rejected by bounds alone.
        int xLeft = mapData.stageMapRect.leftEdge + 1;
        int xRight = mapData.stageMapRect.rightEdge - 1;
        int yBot = mapData.stageMapRect.botEdge + 2;
        int yTop = mapData.stageMapRect.topEdge - 2;

        for(int x=xLeft;x<=xRight;x++){
            for(int y=yBot;y<=yTop;y++){

                if(!CheckMapPhysic(x, y) && !CheckMapObject(x, y)){
                    if(!playerGenerated){
                        float playerChance = NumberUtils.RandomFloat(1, 0);
                        if(playerChance < playerProb){
                            StageMapObject s = new StageMapObject(componentIdentifier);
                            playerSpawnerTemp.DeepClone(s);
                            s.objectName = "PlayerSpawner";
                            // Objects sit at cell centres, so flooring the position in
                            // CompileMapObjects gives back this same cell key.
                            s.objectPosition = new JsonVector2(x+0.5f,y+0.5f);
                            mapData.mapObjects[s.objectIdentifier] = s;
                            mapObjectCoords[GetStringID(x,y)] = s.objectIdentifier;
                            componentIdentifier ++;
                            playerGenerated = true;
                            // continue moves to the next cell, so the exit cannot share this cell
                            // and no component is tried here.
                            continue;
                        }else{
                            playerProb +=playerProbIncre;
                        }
                    }

                    // The exit is tried in the same cell right after a missed player attempt, so
                    // the two compete for the early cells.
                    if(!exitGenerated){
                        float exitChance = NumberUtils.RandomFloat(1, 0);
                        if(exitChance < exitProb){
                            StageMapObject s = new StageMapObject(componentIdentifier);
                            stageExitTemp.DeepClone(s);
                            s.objectName = "StageExit";
                            s.objectPosition = new JsonVector2(x+0.5f,y+0.5f);
                            mapData.mapObjects[s.objectIdentifier] = s;
                            mapObjectCoords[GetStringID(x,y)] = s.objectIdentifier;
                            componentIdentifier ++;
                            exitGenerated = true;
                            continue;
                        }else{
                            exitProb += exitProbIncre;
                        }
                    }

                    // Candidates depend on nearby walls and on existing objects, so each placement
                    // changes what later cells can receive.
                    List<int> slot = CheckComponentSlot(x, y);
                    PutComponentInSlot(x, y, slot);
                }
            }
            // One yield per column, so a Large map of roughly fifty columns spreads the scan over
            // that many resumptions.
            yield return null;
        }
    }

    /// <summary>
    /// Per-attempt chances. A cell offering several types tries each in turn, so its overall chance
    /// of getting something is higher than any single value.
    /// </summary>
    private const float COM_CONTACT = 0.075f;
    private const float COM_FALLDOWN = 0.05f;
    private const float COM_HIGH_QUALITY = 0.075f;

    /// <summary>
    /// Fixed per-attempt chance by type. Contact trap 0.075. Explosive, durative and manipulate
    /// traps and the camp fire 0.075. Falldown trap, element sprayer, element bomb, and magic and
    /// explosive devices 0.05. Any other code 0.1.
    /// </summary>
    private float GetProbByCom(int com){
        switch(com){
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP:
                return COM_CONTACT;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP:
                return COM_FALLDOWN;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER:
                return COM_FALLDOWN;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP:
                return COM_HIGH_QUALITY;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB:
                return COM_FALLDOWN;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP:
                return COM_HIGH_QUALITY;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MANIPULATE_TRAP:
                return COM_HIGH_QUALITY;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE:
                return COM_FALLDOWN;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE:
                return COM_FALLDOWN;
            case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE:
                return COM_HIGH_QUALITY;
            default:
                return 0.1f;
        }
    }

    /// <summary>
    /// Walks the candidates in list order, drawing a fresh chance for each, and stops at the first
    /// placement, so earlier candidates are favoured. Enemy spawners use the shared, rising
    /// enemySpawnerProb and the maxSpawnerCount cap. Other types use the fixed GetProbByCom chance.
    /// An empty list places nothing.
    /// </summary>
    private void PutComponentInSlot(int x, int y, List<int> comList){
        if(comList.Count <= 0){
            return;
        }else{
            for(int i=0;i<comList.Count;i++){
                float chance = NumberUtils.RandomFloat(1, 0);
                    if(comList[i] == StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER){
                        // Once the cap is reached, spawner candidates are passed over without
                        // picking a family and without changing enemySpawnerProb.
                        if(enemySpawnerCount < maxSpawnerCount){
                            if(chance < enemySpawnerProb){
                                // A second draw picks the family. In the test build, splits at 0.5
                                // and 0.75 choose among three families. Otherwise splits at 0.3,
                                // 0.5, 0.7, 0.8, 0.9 and 0.95 cover seven families; a draw of 0.83
                                // picks the lich family.
                                chance = NumberUtils.RandomFloat(1,0);
                                List<StageMapObject> monSpawnerList;
                                if(GlobalConfigs.IsTestVersion()){
                                    if(chance < 0.5f){
                                        monSpawnerList = skeletonSpawner;
                                    }else if(chance < 0.75f){
                                        monSpawnerList = goblinSpawner;
                                    }else{
                                        monSpawnerList = ghoulSpawner;
                                    }
                                }else{
                                    if(chance < 0.3f){
                                        monSpawnerList = skeletonSpawner;
                                    }else if(chance < 0.5f){
                                        monSpawnerList = goblinSpawner;
                                    }else if(chance < 0.7f){
                                        monSpawnerList = ghoulSpawner;
                                    }else if(chance < 0.8f){
                                        monSpawnerList = cerberusSpawner;
                                    }else if(chance < 0.9f){
                                        monSpawnerList = lichSpawner;
                                    }else if(chance < 0.95f){
                                        monSpawnerList = barlogSpawner;
                                    }else{
                                        monSpawnerList = abyssSpawner;
                                    }
                                }
                                // Bounds Count-1 and 0 let the draw serve directly as the list
                                // index within the chosen family.
                                int mSpawnType = NumberUtils.RandomInteger(monSpawnerList.Count - 1, 0);
                                StageMapObject s = new StageMapObject(componentIdentifier);
                                monSpawnerList[mSpawnType].DeepClone(s);
                                // The identifier is appended as eight uppercase hex digits, so
                                // identifier 12 turns "GoblinSpawnerTemp" into
                                // "GoblinSpawnerTemp_0000000C".
                                s.objectName = string.Format("{0}_{1:X8}", s.objectName
                                ,s.objectIdentifier);
                                s.objectPosition = new JsonVector2(x+0.5f,y+0.5f);
                                mapData.mapObjects[s.objectIdentifier] = s;
                                mapObjectCoords[GetStringID(x,y)] = componentIdentifier;
                                componentIdentifier ++;
                                enemySpawnerCount ++;
                                // After a placement the chance drops back to 0.25, while each miss
                                // below adds 0.25. A run of misses therefore reaches 1.0 by the
                                // fourth try.
                                enemySpawnerProb = spawnerProbIncre;
                                return;
                            }else{
                                enemySpawnerProb += spawnerProbIncre;
                            }
                        }
                    }else{
                        // This type must have an entry in comTemplate. The draw made at the top of
                        // the loop is compared with its fixed chance, and a miss does not raise
                        // that chance.
                        float comProb = GetProbByCom(comList[i]);
                        if(chance < comProb){
                            StageMapObject s = new StageMapObject(componentIdentifier);
                            comTemplate[comList[i]].DeepClone(s);
                            s.objectName = string.Format("{0}_{1:X8}", s.objectName
                                ,s.objectIdentifier);
                            s.objectPosition = new JsonVector2(x+0.5f,y+0.5f);
                            mapData.mapObjects[s.objectIdentifier] = s;
                            mapObjectCoords[GetStringID(x,y)] = s.objectIdentifier;
                            componentIdentifier ++;
                            return;
                        }
                    }
            }
        }
    }

    /// <summary>
    /// Returns the candidate types for an open cell, chosen by how many of its 8 neighbours are
    /// walls; a wall cell gets an empty list. The more enclosed the cell, the fewer candidates it
    /// gets. Enemy spawners are offered only in cells with no wall neighbours, at least 5 units
    /// from every object, and with no wall within 3 cells straight up, down, left or right. Several
    /// types are listed only when GlobalConfigs.IsTestVersion() is false.
    /// </summary>
    private List<int> CheckComponentSlot(int x, int y){
        int weight = CountWallInRange(x, y, 1);
        List<int> omitList = new List<int>();
        if(CheckMapWall(x, y)){
            return omitList;
        }
        // Five or more wall neighbours. With walls both above and below, only the falldown trap is
        // allowed. Otherwise falldown, contact and, outside the test build, camp fire.
        if(weight >= 5){
            int y_up = y+1;
            int y_bot = y-1;
            if(CheckMapWall(x, y_up) && CheckMapWall(x, y_bot)){
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP);

            }else{
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP);
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP);
                if(!GlobalConfigs.IsTestVersion()){
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE);
                }
            }
            
        }else if(weight >= 2){
            // Two to four wall neighbours. With at most four walls, at least one of the eight
            // checks below finds an open cell, so the contact trap is always listed. Camp fire
            // (outside the test build) and element sprayer follow.
            int x_left = x - 1;
            int x_right = x + 1;
            int y_up = y + 1;
            int y_bot = y - 1;
            if(!CheckMapWall(x, y_up) || !CheckMapWall(x, y_bot) || !CheckMapWall(x_left, y) || !CheckMapWall(x_right, y)
                || !CheckMapWall(x_left, y_up) || !CheckMapWall(x_right, y_bot) || !CheckMapWall(x_left, y_bot) || !CheckMapWall(x_right, y_up)){
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP);
            }
            if(!GlobalConfigs.IsTestVersion()){
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE);
            }
            omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER);

        }else if(weight == 1){
            // Exactly one wall neighbour: contact, explosive and, outside the test build, element
            // bomb.
            omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP);
            omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP);
            if(!GlobalConfigs.IsTestVersion()){
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB);
            }

        }else{
            // No wall neighbours. Nothing is offered unless the nearest object is at least 5 units
            // away; on a map with no objects the distance is float.MaxValue, so the check passes.
            // PutComponentInSlot stops at the first success, so the explosive trap gets its try
            // before the enemy spawner.
            float minDelta = GetClosestComponentDelta(x, y);
            if(minDelta >= 5){
                omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP);
                if(!CheckWallInRange(x, y, 3)){
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER);
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER);
                }
                if(!GlobalConfigs.IsTestVersion()){
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB);
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP);
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_MANIPULATE_TRAP);
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE);
                    omitList.Add(StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE);
                }
            }
        }
        return omitList;
    }

    /// <summary>
    /// Euclidean distance from the cell centre to the nearest object position, checking every
    /// object. Cell (2,3) has centre (2.5,3.5); an object at (5.5,7.5) is offset (3,4), giving
    /// distance 5, which passes the &gt;= 5 test.
    /// </summary>
    private float GetClosestComponentDelta(int x, int y){
        Vector2 curPos = new Vector2(x + 0.5f, y + 0.5f);
        float minDelta = float.MaxValue;
        foreach(int s in mapData.mapObjects.Keys){
            // The explicit cast uses a conversion from JsonVector2 to Vector2 that the JsonVector2
            // type must provide.
            Vector2 objPos = (Vector2)mapData.mapObjects[s].objectPosition;
            objPos -= curPos;
            if(minDelta > objPos.magnitude){
                minDelta = objPos.magnitude;
            }
        }
        return minDelta;
    }

    /// <summary>
    /// Looks along the four straight lines out to r cells, nearest cells first, and ignores
    /// diagonals; r 3 covers 12 cells. A wall at (x+2, y+1) is not detected.
    /// </summary>
    private bool CheckWallInRange(int x, int y, int r){
        for(int i=1;i<=r;i++){
            if(CheckMapWall(x+i, y) || CheckMapWall(x-i, y) || CheckMapWall(x, y+i) || CheckMapWall(x, y-i)){
                return true; 
            }
        }
        return false;
    }

    /// <summary>
    /// Spawner cap per generated map: 4 for Small, 6 for Medium, 10 for Large, and 2 for Tiny or
    /// any other stageType.
    /// </summary>
    private int GetSpawnerCountByType(){
        int res = 2;
        switch(mapData.stageType){
        case "Small":
            res = 4;
            break;
        case "Medium":
            res = 6;
            break;
        case "Large":
            res = 10;
            break;
        }
        return res;

    }
}
