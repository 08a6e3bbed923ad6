/*
 * Keeps the game's shared lookup data in one service: colour tables for elements, reactions and
 * statuses, element pair tables keyed by strings such as "1+2", monster, stage and event data
 * loaded from JSON, and a scripted introduction dialogue. InitService must run first, because it
 * creates the map pools, the stage pools and every fixed table that the load and lookup methods
 * write to or read. Each Load method takes a JSON string and fills one table.
 * LoadStageMapIntroData must run before InitRandomStageList, GetGuideStage or GetStageMapData,
 * because all three read stageMapIntros. Stage selection then walks a counter: InitRandomStageList
 * refills the per-size pools of intro IDs, MoveToNextStage advances the counter and draws an intro
 * ID from a pool chosen by how far the run has gone, and GetStageMapData turns that ID into map
 * data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;
using SeldaDex.DialogueSystem;

public class PersistDataService : EmptyService {

    public const string SERVICE_NAME = "PersistDataService";

    /// <summary>
    /// Colour per element number, keyed 0 to 5, filled in InitService.
    /// </summary>
    public Dictionary<int, Color> elementColors;
    /// <summary>
    /// Colour per reaction number, keyed 0 to 13, which covers every value the three reaction
    /// tables below can return.
    /// </summary>
    public Dictionary<int, Color> reactionColors;
    /// <summary>
    /// Colour per status number, keyed 0 to 6.
    /// </summary>
    public Dictionary<int, Color> statusColors;

    /// <summary>
    /// Keys are "impose+source" strings built with string.Format. Values are 1 for a 相生 pair and -1
    /// for a 相克 pair, and a pair absent here reads as 0 through GetElementRelation.
    /// </summary>
    public Dictionary<string, int> elementRelations;
    /// <summary>
    /// Maps an "impose+source" pair to a reaction number that can index reactionColors directly.
    /// </summary>
    public Dictionary<string, int> elementReactDict;
    public Dictionary<string, int> physicReactDict;
    /// <summary>
    /// Maps an "impose+status" pair to a reaction number. Its two results, 10 and 12, are the two
    /// values elementReactDict never yields.
    /// </summary>
    public Dictionary<string, int> statusReactDict;

    public bool isMonsterTemplateLoaded = false;
    /// <summary>
    /// Keyed by the integer keys in the JSON and replaced as a whole on each LoadMonsterBaseData
    /// call.
    /// </summary>
    public Dictionary<int, MonsterBaseData> monsterTemplates;

    public bool isStageMapIntroLoaded = false;
    /// <summary>
    /// Intro records keyed by intro ID. The stage pools, GetGuideStage and GetStageMapData all
    /// start from these IDs, and each intro's mapType names the map pool its mapIdentifier belongs
    /// to.
    /// </summary>
    public Dictionary<string, StageMapIntro> stageMapIntros;

    public bool isStageEventIntroLoaded = false;
    public Dictionary<string, MapEventIntro> stageEventIntros;
    /// <summary>
    /// Event script text keyed by name, read through GetEventScript.
    /// </summary>
    public Dictionary<string, string> stageEventScripts;

    public bool isStageMapDataLoaded = false;
    /// <summary>
    /// Map data pools, one per stageType, each keyed by the map's stageIdentifier. LoadStageMapData
    /// fills them one map at a time, and the random pickers check their Count to decide whether a
    /// size is available at all.
    /// </summary>
    public Dictionary<int, StageMapData> tinyStageDatas;
    public Dictionary<int, StageMapData> smallStageDatas;
    public Dictionary<int, StageMapData> mediumStageDatas;
    public Dictionary<int, StageMapData> largeStageDatas;
    public Dictionary<int, StageMapData> guideMapDatas;
    public Dictionary<int, StageMapData> bossMapDatas;

    public ScenarioData introStory;
    public ScenarioData randomStory;

    public bool isStageMapResourceLoaded = false;  
    private List<string> randomStageList;
    /// <summary>
    /// Intro IDs of each size not yet drawn. A draw removes its ID, and an empty pool is refilled
    /// from stageMapIntros on the next draw, so every intro of a size is used once before any
    /// repeats.
    /// </summary>
    private List<string> tinyStageList;
    private List<string> smallStageList;
    private List<string> mediumStageList;
    private List<string> largeStageList;
    private List<string> bossStageList;
    /// <summary>
    /// Zero-based count of stages advanced in the current run; it drives boss timing and the size
    /// odds in GetCurrentStage.
    /// </summary>
    private int currentStageIndex = 0;

    /// <summary>
    /// Must run before any load or stage method, because every table they use, except the ones
    /// loaded from JSON, is created here. Calling it again discards the loaded map data and the
    /// pool state.
    /// </summary>
    public override void InitService() {
        // 地图数据池

        tinyStageDatas = new Dictionary<int, StageMapData>();
        smallStageDatas = new Dictionary<int, StageMapData>();
        mediumStageDatas = new Dictionary<int, StageMapData>();
        largeStageDatas = new Dictionary<int, StageMapData>();
        guideMapDatas = new Dictionary<int, StageMapData>();
        bossMapDatas = new Dictionary<int, StageMapData>();

        randomStageList = new List<string>();
        tinyStageList = new List<string>();
        smallStageList = new List<string>();
        mediumStageList = new List<string>();
        largeStageList = new List<string>();
        bossStageList = new List<string>();
        currentStageIndex = 0;

        // 元素属性颜色
        elementColors = new Dictionary<int, Color>();
        // Index 0 is white; 1 to 5 are the element numbers used in the relation and reaction keys
        // below.
        elementColors[0] = Color.white;
        elementColors[1] = ExtraFunctions.CompileColor("#99CC00");
        elementColors[2] = ExtraFunctions.CompileColor("#0099CC");
        elementColors[3] = ExtraFunctions.CompileColor("#CC0033");
        elementColors[4] = ExtraFunctions.CompileColor("#CC9933");
        elementColors[5] = ExtraFunctions.CompileColor("#999999");

        // 属性反应颜色
        reactionColors = new Dictionary<int, Color>();
        reactionColors[0] = ExtraFunctions.CompileColor("#99CC00");
        reactionColors[1] = ExtraFunctions.CompileColor("#CCFFFF");
        reactionColors[2] = ExtraFunctions.CompileColor("#663300");
        reactionColors[3] = ExtraFunctions.CompileColor("#006699");
        reactionColors[4] = ExtraFunctions.CompileColor("#006633");
        reactionColors[5] = ExtraFunctions.CompileColor("#3399CC");
        reactionColors[6] = ExtraFunctions.CompileColor("#996600");
        reactionColors[7] = ExtraFunctions.CompileColor("#990033");
        reactionColors[8] = ExtraFunctions.CompileColor("#FFFF66");
        reactionColors[9] = ExtraFunctions.CompileColor("#66CC00");
        reactionColors[10] = ExtraFunctions.CompileColor("#FFFFFF");
        reactionColors[12] = ExtraFunctions.CompileColor("#333300");
        reactionColors[11] = ExtraFunctions.CompileColor("#FFFFFF");
        reactionColors[13] = ExtraFunctions.CompileColor("#FF0033");

        // 状态反应颜色
        statusColors = new Dictionary<int, Color>();
        statusColors[0] = ExtraFunctions.CompileColor("#FF0000");
        statusColors[1] = ExtraFunctions.CompileColor("#CCCCCC");
        statusColors[2] = ExtraFunctions.CompileColor("#FFFFFF");
        statusColors[3] = ExtraFunctions.CompileColor("#CCFFFF");
        statusColors[4] = ExtraFunctions.CompileColor("#006633");
        statusColors[5] = ExtraFunctions.CompileColor("#CC6699");
        statusColors[6] = ExtraFunctions.CompileColor("#333300");

        // 元素转换
        elementRelations = new Dictionary<string, int>();
        // 相生
        elementRelations[string.Format("{0}+{1}", 1, 2)] = 1;
        elementRelations[string.Format("{0}+{1}", 2, 4)] = 1;
        elementRelations[string.Format("{0}+{1}", 4, 3)] = 1;
        elementRelations[string.Format("{0}+{1}", 3, 5)] = 1;
        elementRelations[string.Format("{0}+{1}", 5, 1)] = 1;
        // 相克
        elementRelations[string.Format("{0}+{1}", 1, 4)] = -1;
        elementRelations[string.Format("{0}+{1}", 4, 1)] = -1;
        elementRelations[string.Format("{0}+{1}", 2, 3)] = -1;
        elementRelations[string.Format("{0}+{1}", 3, 2)] = -1;
        elementRelations[string.Format("{0}+{1}", 4, 5)] = -1;
        elementRelations[string.Format("{0}+{1}", 5, 4)] = -1;
        // 1 and 3, like 2 and 3, react in both tables below; "5+1" stays 相生.
        elementRelations[string.Format("{0}+{1}", 3, 1)] = -1;
        elementRelations[string.Format("{0}+{1}", 1, 3)] = -1;

        // 元素反应字典
        elementReactDict = new Dictionary<string, int>();
        // Same-element pairs give reactions 0 to 4 and the 相生 cycle gives 5 to 9. "3+2" and "1+3"
        // add 11 and 13, so every other pair with relation -1 has no element reaction.
        elementReactDict[string.Format("{0}+{1}", 1, 1)] = 0;
        elementReactDict[string.Format("{0}+{1}", 2, 2)] = 1;
        elementReactDict[string.Format("{0}+{1}", 3, 3)] = 3;
        elementReactDict[string.Format("{0}+{1}", 4, 4)] = 2;
        elementReactDict[string.Format("{0}+{1}", 5, 5)] = 4;
        elementReactDict[string.Format("{0}+{1}", 1, 2)] = 5;
        elementReactDict[string.Format("{0}+{1}", 2, 4)] = 6;
        elementReactDict[string.Format("{0}+{1}", 4, 3)] = 7;
        elementReactDict[string.Format("{0}+{1}", 3, 5)] = 8;
        elementReactDict[string.Format("{0}+{1}", 5, 1)] = 9;
        elementReactDict[string.Format("{0}+{1}", 3, 2)] = 11;
        elementReactDict[string.Format("{0}+{1}", 1, 3)] = 13;

        // 物理反应字典
        physicReactDict = new Dictionary<string, int>();
        // Holds the same two keys and values as the last two elementReactDict entries.
        physicReactDict[string.Format("{0}+{1}", 3, 2)] = 11;
        physicReactDict[string.Format("{0}+{1}", 1, 3)] = 13;

        // 状态反应字典
        statusReactDict = new Dictionary<string, int>();
        // Keyed "impose+status": imposing 3 on status 3 gives 10, and imposing 4 on status 5 gives
        // 12.
        statusReactDict[string.Format("{0}+{1}", 3, 3)] = 10;
        statusReactDict[string.Format("{0}+{1}", 4, 5)] = 12;

        // Built last, so the intro dialogue exists as soon as InitService returns. GetActorName
        // and GetLocationName read only this story.
        InitIntroStory();
    }

    /// <summary>
    /// Builds a fixed branching dialogue in code: three actors and one location registered by
    /// identifier, and one plot whose nodes 0 to 15 are chained through nodeConnection, starting
    /// from entrance node 0.
    /// </summary>
    void InitIntroStory() {
        introStory = new ScenarioData("Introduction");
        ScenarioPlot plot = new ScenarioPlot("Intro");

        // 角色
        DialogueActor system = new DialogueActor("System", "");
        // Registered under actorIdentifier, so that each node's nodeActor, which stores the same
        // identifier, can be resolved through GetActorName.
        introStory.scenarioActors[system.actorIdentifier] = system;

        DialogueActor demon = new DialogueActor("Deamon", "恶魔");
        introStory.scenarioActors[demon.actorIdentifier] = demon;

        DialogueActor player = new DialogueActor("Player", "玩家");
        introStory.scenarioActors[player.actorIdentifier] = player;

        // 地点
        DialogueLocation hell = new DialogueLocation("Hell", "地狱");
        introStory.scenarioLocations[hell.locationIdentifier] = hell;


        // 台词
        plot.plotEntrance.Add(0);
        introStory.scenarioLines[plot.plotIdentifier] = plot;

        ScenarioNode node = new ScenarioNode(0);
        node.nodeActor = system.actorIdentifier;
        node.nodeDialogue = @"你在一片黑暗和混沌中苏醒，几乎感受不到时间的流逝。";
        node.nodeConnection.Add(1);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(1);
        node.nodeActor = player.actorIdentifier;
        node.nodeDialogue = @"这里是……什么地方？";
        node.nodeConnection.Add(2);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(2);
        node.nodeActor = system.actorIdentifier;
        node.nodeDialogue = @"看不见，什么都看不见……";
        node.nodeConnection.Add(3);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(3);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"欢迎来到地狱，可悲的小虫子……";
        node.nodeConnection.Add(4);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(4);
        node.nodeActor = player.actorIdentifier;
        node.nodeDialogue = @"你……你是什么人！";
        node.nodeConnection.Add(5);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(5);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"安静！在这里你没有提问的资格。";
        node.nodeConnection.Add(6);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(6);
        node.nodeActor = system.actorIdentifier;
        node.nodeDialogue = @"发声的能力被剥夺了，似乎自己从来就不会说话一样……";
        node.nodeConnection.Add(7);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(7);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"你的灵魂本应被我吞噬，但现在我想到了些有趣的点子。";
        node.nodeConnection.Add(8);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(8);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"接下来我会把你送进我的地下城里，你要在那里不停地战斗，求生，倾尽你的一切来取悦我。";
        node.nodeConnection.Add(9);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(9);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"如果你让我感觉到了满足，那或许我会给你重返人间的机会。";
        node.nodeConnection.Add(10);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(10);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"当然了，我也会仁慈地给你一个选择的机会。";
        node.nodeConnection.Add(11);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(11);
        node.nodeActor = demon.actorIdentifier;
        // This is the only node with nodeType 1 and the only one with two connections, leading to
        // nodes 12 and 14. Those two are also the only nodes given a nodeTitle.
        node.nodeType = 1;
        node.nodeDialogue = @"是去地下城里取悦我，还是放弃机会让我吞噬你的灵魂？选吧。";
        node.nodeConnection.Add(12);
        node.nodeConnection.Add(14);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(12);
        node.nodeActor = player.actorIdentifier;
        node.nodeTitle = "去地下城";
        node.nodeDialogue = @"我……选择去地下城……";
        node.nodeConnection.Add(13);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(13);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"非常好，选好你的武器，然后我们就开始吧，我很期待你能为我带来怎样的愉悦。";
        // Nodes 13 and 15 end the two branches: they have no connections and each carries a script
        // string instead.
        node.nodeScript = "API:InitializeGame()";
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(14);
        node.nodeActor = player.actorIdentifier;
        node.nodeTitle = "拒绝";
        node.nodeDialogue = @"你这恶魔休想玩弄我！";
        node.nodeConnection.Add(15);
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;

        node = new ScenarioNode(15);
        node.nodeActor = demon.actorIdentifier;
        node.nodeDialogue = @"真可惜，我本以为你能给我带来一些趣味性呢，那么你的灵魂我收下了。";
        node.nodeScript = "API:ExitGame()";
        node.nodePlot = plot.plotIdentifier;
        plot.plotNodes[node.nodeIdentifier] = node;
    }

    /// <summary>
    /// Replaces the whole template table with the JSON's contents. A null deserialization result,
    /// such as for the JSON literal null, becomes an empty table, so the count log and later
    /// lookups still work.
    /// </summary>
    public void LoadMonsterBaseData(string json) {
        monsterTemplates = JsonConvert.DeserializeObject<Dictionary<int, MonsterBaseData>>(json);
        if (monsterTemplates == null) {
            monsterTemplates = new Dictionary<int, MonsterBaseData>();
        }
        LogUtils.LogNotice(string.Format("Monster templates loaded: {0}", monsterTemplates.Count));
    }

    /// <summary>
    /// Handles null the same way as LoadMonsterBaseData. It does not rebuild the stage pools, so
    /// call InitRandomStageList afterwards if the new intros are to be drawn.
    /// </summary>
    public void LoadStageMapIntroData(string json) {
        stageMapIntros = JsonConvert.DeserializeObject<Dictionary<string, StageMapIntro>>(json);
        if (stageMapIntros == null) {
            stageMapIntros = new Dictionary<string, StageMapIntro>();
        }
    }

    public void LoadStageEventIntroData(string json) {
        stageEventIntros = JsonConvert.DeserializeObject<Dictionary<string, MapEventIntro>>(json);
        if (stageEventIntros == null) {
            stageEventIntros = new Dictionary<string, MapEventIntro>();
        }
    }

    /// <summary>
    /// Replaces the script table; a null result becomes an empty table, so GetEventScript never
    /// looks up in null.
    /// </summary>
    public void LoadStageEventScriptData(string json) {
        stageEventScripts = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        if (stageEventScripts == null) {
            stageEventScripts = new Dictionary<string, string>();
        }
        LogUtils.LogNotice(string.Format("Stage event scripts loaded: {0}", stageEventScripts.Count));
    }

    /// <summary>
    /// Takes one map per call and routes it by stageType into one of six pools keyed by
    /// stageIdentifier. A repeated identifier of the same type overwrites the earlier map, and a
    /// stageType outside the six exact, case-sensitive names is logged but stored nowhere.
    /// </summary>
    public void LoadStageMapData(string json) {
        StageMapData mapData = JsonConvert.DeserializeObject<StageMapData>(json);
        // Logs before routing, so the JSON must decode to a map object here.
        LogUtils.LogNotice(string.Format("Stage map loaded: {0} {1}", mapData.stageType, mapData.stageIdentifier));
        if (mapData.stageType == "Guide") {
            guideMapDatas[mapData.stageIdentifier] = mapData;
        }
        else if (mapData.stageType == "Boss") {
            bossMapDatas[mapData.stageIdentifier] = mapData;
        }
        else if (mapData.stageType == "Tiny") {
            tinyStageDatas[mapData.stageIdentifier] = mapData;
        }
        else if (mapData.stageType == "Small") {
            smallStageDatas[mapData.stageIdentifier] = mapData;
        }
        else if (mapData.stageType == "Medium") {
            mediumStageDatas[mapData.stageIdentifier] = mapData;
        }
        else if (mapData.stageType == "Large") {
            largeStageDatas[mapData.stageIdentifier] = mapData;
        }
    }

    /// <summary>
    /// The key puts impose before source. With source 2 and impose 1 the key is "1+2" and the
    /// result is 1; with source 1 and impose 2 it is "2+1", which is absent, so the result is 0.
    /// </summary>
    public int GetElementRelation(int source, int impose) {
        int result = 0;
        string key = string.Format("{0}+{1}", impose, source);
        if (elementRelations.ContainsKey(key)) {
            result = elementRelations[key];
        }
        return result;
    }

    /// <summary>
    /// Uses the same impose-first key as GetElementRelation. Call it before GetElementReaction,
    /// which uses the indexer.
    /// </summary>
    public bool CheckElementReaction(int source, int impose) {
        return elementReactDict.ContainsKey(string.Format("{0}+{1}", impose, source));
    }

    public bool CheckStatusReaction(int status, int impose) {
        return statusReactDict.ContainsKey(string.Format("{0}+{1}", impose, status));
    }

    /// <summary>
    /// Throws KeyNotFoundException for a pair with no reaction. Source 4 with impose 2 gives "2+4"
    /// and reaction 6, but source 2 with impose 4 gives "4+2", which is missing.
    /// </summary>
    public int GetElementReaction(int source, int impose) {
        return elementReactDict[string.Format("{0}+{1}", impose, source)];
    }

    /// <summary>
    /// Works like GetElementReaction on the status table; guard it with CheckStatusReaction.
    /// </summary>
    public int GetStatusReaction(int status, int impose) {
        return statusReactDict[string.Format("{0}+{1}", impose, status)];
    }

    /// <summary>
    /// Starts a run: refills every size pool from stageMapIntros and sets the counter back to 0.
    /// </summary>
    public void InitRandomStageList() {
        ResetAllStageList();
        currentStageIndex = 0;
    }

    /// <summary>
    /// Refills only the tiny pool, when a draw finds it empty. The other single-size resets below
    /// follow the same pattern for their sizes.
    /// </summary>
    private void ResetTinyStageList() {
        tinyStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Tiny") {
                tinyStageList.Add(introID);
            }
        }
    }

    private void ResetSmallStageList() {
        smallStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Small") {
                smallStageList.Add(introID);
            }
        }
    }

    private void ResetMediumStageList() {
        mediumStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Medium") {
                mediumStageList.Add(introID);
            }
        }
    }

    private void ResetLargeStageList() {
        largeStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Large") {
                largeStageList.Add(introID);
            }
        }
    }

    private void ResetBossStageList() {
        bossStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Boss") {
                bossStageList.Add(introID);
            }
        }
    }

    /// <summary>
    /// Does what the five single-size resets do, in one pass over stageMapIntros. Guide intros go
    /// into no pool.
    /// </summary>
    private void ResetAllStageList() {
        tinyStageList.Clear();
        smallStageList.Clear();
        mediumStageList.Clear();
        largeStageList.Clear();
        bossStageList.Clear();
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Tiny") {
                tinyStageList.Add(introID);
            }
            else if (stageMapIntros[introID].mapType == "Small") {
                smallStageList.Add(introID);
            }
            else if (stageMapIntros[introID].mapType == "Medium") {
                mediumStageList.Add(introID);
            }
            else if (stageMapIntros[introID].mapType == "Large") {
                largeStageList.Add(introID);
            }
            else if (stageMapIntros[introID].mapType == "Boss") {
                bossStageList.Add(introID);
            }
        }
    }

    /// <summary>
    /// Draws without replacement: the picked ID is removed, so it cannot repeat until the pool
    /// empties and is refilled. The gate is the count of loaded tiny map data, not the pool, and
    /// with no tiny maps it returns null, which ends every fallback chain.
    /// </summary>
    private string GetRandomTinyStage() {
        if (tinyStageDatas.Count > 0) {
            if (tinyStageList.Count == 0) {
                ResetTinyStageList();
            }
            int pick = NumberUtils.RandomInteger(tinyStageList.Count - 1, 0);
            string introID = tinyStageList[pick];
            tinyStageList.RemoveAt(pick);
            return introID;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// With no small map data loaded, the draw falls back to tiny. Medium and large fall back one
    /// size down the same way, so a large request can end as tiny or as null.
    /// </summary>
    private string GetRandomSmallStage() {
        if (smallStageDatas.Count > 0) {
            if (smallStageList.Count == 0) {
                ResetSmallStageList();
            }
            int pick = NumberUtils.RandomInteger(smallStageList.Count - 1, 0);
            string introID = smallStageList[pick];
            smallStageList.RemoveAt(pick);
            return introID;
        }
        else {
            return GetRandomTinyStage();
        }
    }

    private string GetRandomMediumStage() {
        if (mediumStageDatas.Count > 0) {
            if (mediumStageList.Count == 0) {
                ResetMediumStageList();
            }
            int pick = NumberUtils.RandomInteger(mediumStageList.Count - 1, 0);
            string introID = mediumStageList[pick];
            mediumStageList.RemoveAt(pick);
            return introID;
        }
        else {
            return GetRandomSmallStage();
        }
    }

    private string GetRandomLargeStage() {
        if (largeStageDatas.Count > 0) {
            if (largeStageList.Count == 0) {
                ResetLargeStageList();
            }
            int pick = NumberUtils.RandomInteger(largeStageList.Count - 1, 0);
            string introID = largeStageList[pick];
            largeStageList.RemoveAt(pick);
            return introID;
        }
        else {
            return GetRandomMediumStage();
        }
    }

    /// <summary>
    /// Has no availability gate of its own; GetCurrentStage calls it only when bossMapDatas is
    /// non-empty.
    /// </summary>
    private string GetRandomBossStage() {
        if (bossStageList.Count == 0) {
            ResetBossStageList();
        }
        int pick = NumberUtils.RandomInteger(bossStageList.Count - 1, 0);
        string introID = bossStageList[pick];
        bossStageList.RemoveAt(pick);
        return introID;
    }

    /// <summary>
    /// Draws a new intro ID on each call and removes it from its pool, so two calls at the same
    /// index give two different stages. The size that comes back can be smaller than the one
    /// chosen, or null, because of the fallbacks.
    /// </summary>
    public string GetCurrentStage() {
        string stageIntro = null;
        // Index 0 also passes % 8 == 0, hence the > 0 test. Every eighth index from 8 on is a boss
        // stage; without boss maps, indices 8, 16 and so on use the size tables instead.
        if (currentStageIndex > 0 && currentStageIndex % 8 == 0 && bossMapDatas.Count > 0) {
            // 8关出BOSS
            stageIntro = GetRandomBossStage();
        }
        else {
            // Integer division: indices 0 to 7 give tier 0 and 8 to 15 give tier 1, and 56 upward
            // all use the last table. For example, index 20 is not a boss index because 20 % 8 =
            // 4, so it is tier 2, where a pick above 0.5 asks for small and anything else asks for
            // tiny.
            int difficulty = currentStageIndex / 8;
            if (difficulty == 0) {
                stageIntro = GetRandomTinyStage();
            }
            else if (difficulty == 1) {
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.8f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else if (difficulty == 2) {
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.5f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else if (difficulty == 3) {
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.8f) {
                    stageIntro = GetRandomMediumStage();
                }
                else if (pick > 0.4f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else if (difficulty == 4) {
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.6f) {
                    stageIntro = GetRandomMediumStage();
                }
                else if (pick > 0.2f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else if (difficulty == 5) {
                // Tier 5 uses the same thresholds as tier 3.
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.8f) {
                    stageIntro = GetRandomMediumStage();
                }
                else if (pick > 0.4f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else if (difficulty == 6) {
                float pick = NumberUtils.RandomFloat(1, 0);
                // Tier 6 is the first tier where large stages can appear, for a pick above 0.9.
                if (pick > 0.9f) {
                    stageIntro = GetRandomLargeStage();
                }
                else if (pick > 0.5f) {
                    stageIntro = GetRandomMediumStage();
                }
                else if (pick > 0.2f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
            else {
                // Tier 7 and beyond: large above 0.8, medium above 0.4, small above 0.2, and tiny
                // otherwise.
                float pick = NumberUtils.RandomFloat(1, 0);
                if (pick > 0.8f) {
                    stageIntro = GetRandomLargeStage();
                }
                else if (pick > 0.4f) {
                    stageIntro = GetRandomMediumStage();
                }
                else if (pick > 0.2f) {
                    stageIntro = GetRandomSmallStage();
                }
                else {
                    stageIntro = GetRandomTinyStage();
                }
            }
        }
        return stageIntro;
    }

    /// <summary>
    /// Advances before drawing, so the first call after InitRandomStageList draws for index 1, not
    /// index 0.
    /// </summary>
    public string MoveToNextStage() {
        currentStageIndex++;
        return GetCurrentStage();
    }

    /// <summary>
    /// Returns the first Guide intro in the dictionary's enumeration order, or string.Empty rather
    /// than null when there is none.
    /// </summary>
    public string GetGuideStage() {
        foreach (string introID in stageMapIntros.Keys) {
            if (stageMapIntros[introID].mapType == "Guide") {
                return introID;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Two-step lookup: the intro ID gives the intro, then the intro's mapIdentifier is looked up
    /// in the pool named by its mapType. An intro whose mapType matches none of the six names gives
    /// null.
    /// </summary>
    public StageMapData GetStageMapData(string introID) {
        StageMapIntro intro = stageMapIntros.TryGetElement(introID);
        if (intro != null) {
            int mapIdentifier = intro.mapIdentifier;
            if (intro.mapType == "Guide") {
                return guideMapDatas.TryGetElement(mapIdentifier);
            }
            else if (intro.mapType == "Boss") {
                return bossMapDatas.TryGetElement(mapIdentifier);
            }
            else if (intro.mapType == "Tiny") {
                return tinyStageDatas.TryGetElement(mapIdentifier);
            }
            else if (intro.mapType == "Small") {
                return smallStageDatas.TryGetElement(mapIdentifier);
            }
            else if (intro.mapType == "Medium") {
                return mediumStageDatas.TryGetElement(mapIdentifier);
            }
            else if (intro.mapType == "Large") {
                return largeStageDatas.TryGetElement(mapIdentifier);
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves only introStory's actors, through the indexer, so an identifier not registered in
    /// InitIntroStory throws KeyNotFoundException.
    /// </summary>
    public string GetActorName(string aid) {
        return introStory.scenarioActors[aid].actorName;
    }

    /// <summary>
    /// Same as GetActorName, but for introStory's locations.
    /// </summary>
    public string GetLocationName(string lid) {
        return introStory.scenarioLocations[lid].locationName;
    }

    public string GetEventScript(string name) {
        return stageEventScripts.TryGetElement(name);
    }

}
