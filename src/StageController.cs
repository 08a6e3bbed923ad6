/*
 * Builds and runs one stage. A StageMapLoaded broadcast clears the previous map, and a coroutine
 * then rebuilds the tilemap layers over several frames. It also spawns map objects, prepares the
 * A* grid graph and fits the camera confiner, then broadcasts StageMapGenerated. Other broadcasts
 * drive game over, camera shake, short hit pauses, stage clear and exit, teleports by object name
 * and event scripts, while two audio controllers switch between stage music and result jingles.
 * Services and camera parts are cached in OnStart before the broadcast receiver is registered. Map
 * objects are tracked by id for teardown and by name for lookups.
 */
using System.Collections;
using System.Collections.Generic;
using SeldaDex;
using SeldaDex.Basics;
using SeldaDex.AudioManagement;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using UnityEngine;
using UnityEngine.Tilemaps;
using Cinemachine;
using Pathfinding;

public class StageController : BaseObject
{   
    public const string OBJECT_IDENTIFIER = "StageController";

    public Camera gameCamera;
    public Transform objectCacheRoot;
    /// <summary>
    /// Polygon reshaped for each map by UpdateCameraConfiner and handed to the virtual camera as
    /// its bounding shape.
    /// </summary>
    public PolygonCollider2D mapConfiner;

    /// <summary>
    /// Optional; CameraShake broadcasts are ignored when it is unassigned.
    /// </summary>
    public CinemachineImpulseSource impulseSource;

    private Transform tilemapRoot;
    private Transform mapObjectRoot;

    private CinemachineVirtualCamera vCamera;
    private CinemachineFramingTransposer cameraTransposer;
    private CinemachineConfiner cameraConfiner;

    private StageCharacterManager characterManager;

    private PersistDataService persistData;
    private StageMapService mapService;
    private TilePaletteService paletteService;

    /// <summary>
    /// Tilemap layers reused by index across map loads. The list only grows, so a map with fewer
    /// layers leaves the extra ones in place with their tiles cleared.
    /// </summary>
    private List<Tilemap> mapLayers;
    /// <summary>
    /// Objects spawned from map data, keyed by map object id; ClearCurrentMap destroys exactly
    /// these.
    /// </summary>
    private Dictionary<int, GameObject> mapObjectCollection;
    /// <summary>
    /// The same objects keyed by objectName for FindObjectByName and teleports; a repeated name
    /// keeps only the last object spawned.
    /// </summary>
    private Dictionary<string, GameObject> mapObjectNameSearch;

    private ResourceURI tilemapRes;

    private AudioController bgmPlayer;
    private AudioController victoryPlayer;

    /// <summary>
    /// Set by a StageClear broadcast; OnStageFinish requires it before a stage with the Clear
    /// target can finish.
    /// </summary>
    private bool isStageClear;
    /// <summary>
    /// True while a hit pause coroutine runs, so overlapping AttackPause broadcasts are dropped.
    /// </summary>
    private bool isAttackPause;
    private WaitForSecondsRealtime attackPauseDelay;

    protected override void OnAwake()
    {
        base.OnAwake();

        this.mapLayers = new List<Tilemap>();
        this.mapObjectCollection = new Dictionary<int, GameObject>();
        this.mapObjectNameSearch = new Dictionary<string, GameObject>();

        // The object pool is rooted at objectCacheRoot and cleared each time a stage controller
        // wakes.
        GameObjectPooler.Instance.InitializeCache(this.objectCacheRoot);
        GameObjectPooler.Instance.ClearCache();

        // A realtime wait, so the pause still ends while Time.timeScale is 0; it is created once
        // and reused for every hit pause.
        this.attackPauseDelay = new WaitForSecondsRealtime(0.1f);

        // Prefab used for any map layer beyond those already held in mapLayers.
        this.tilemapRes = new ResourceURI("Tilemap", ResourceType.Asset_Bundle);

        this.tilemapRoot = this.FindComponent<Transform>("MapRoot");
        this.mapObjectRoot = this.FindComponent<Transform>("ObjectRoot");
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Camera parts come from the StageScene scene; the confiner component later receives the
        // polygon built by UpdateCameraConfiner.
        this.vCamera = ObjectManagement.FindComponent<CinemachineVirtualCamera>("VirtualCamera","StageScene");
        this.cameraTransposer = vCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
        this.cameraConfiner = vCamera.GetComponent<CinemachineConfiner>();

        // Reset so the pause check in OnUpdate is live for the new stage.
        GameSystem.Instance.isGameOver = false;

        this.persistData = GameSystem.Instance.persistData;
        this.mapService = GameSystem.Instance.mapService;
        this.paletteService = GameSystem.Instance.paletteService;

        this.characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager","StageScene");

        BroadcastFilter filter = new BroadcastFilter(new string[]{
            "GameSystemOperate",
            "StageMapOperate",
            "StageOperate",
            "TeleportOperate",
            "StageEventOperate"
        });
        // Registered after the services above are cached, so the handlers run with them set.
        this.RegisterBroadcastReceiver(filter,this.ReceiveBroadcast);

        if(this.mapService.IsCurrentGuideStage()){
            this.bgmPlayer = AudioManager.Instance.Play("GameBGM","GuideMusic",Vector3.zero);
        }else{
            this.bgmPlayer = AudioManager.Instance.Play("GameBGM","StageMusic",Vector3.zero);
        }
    }

    protected override void OnUpdate()
    {
        // The exit input opens the pause window only while the game runs and is not over; this is
        // checked every frame.
        if(GameSystem.Instance.isGameExecute && !GameSystem.Instance.isGameOver && InputManager.Instance.uiData.uiExit){
            WindowUtils.RequestGamePauseWindow("GameSystem");
        }
    }

    private void ClearCurrentMap()
    {
        // Layers are emptied but kept, so GenerateCurrentMap can reuse them by index.
        for(int i=0;i<this.mapLayers.Count;i++){
            this.mapLayers[i].ClearAllTiles();
        }
        // Only objects created from map data are destroyed here, and the name lookup is emptied
        // with them.
        foreach(int uid in this.mapObjectCollection.Keys){
            Object.Destroy(this.mapObjectCollection[uid]);
        }
        this.mapObjectCollection.Clear();
        this.mapObjectNameSearch.Clear();
    }

    /// <summary>
    /// Coroutine started on each StageMapLoaded broadcast. It spreads the build over frames and
    /// ends by broadcasting StageMapGenerated; nothing happens when mapService is null.
    /// </summary>
    private IEnumerator GenerateCurrentMap()
    {
        if(this.mapService != null){
            for(int i=0;i<this.mapService.mapData.mapLayers.Count;i++){
                StageMapLayer mapLayer = this.mapService.mapData.mapLayers[i];
                // Layer i reuses an existing Tilemap when there is one; otherwise a new one is
                // instantiated from the tilemap prefab under tilemapRoot. Either way it takes the
                // layer title as its name.
                if(i < this.mapLayers.Count){
                    this.mapLayers[i].name = mapLayer.layerTitle;
                }else{
                    GameObject mapLayerObject = Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(this.tilemapRes),this.tilemapRoot);
                    mapLayerObject.name = mapLayer.layerTitle;
                    this.mapLayers.Add(mapLayerObject.GetComponent<Tilemap>());
                }

                // Only structure layers keep a TilemapCollider2D and use the StageStructure
                // physics layer, which the grid graph treats as an obstacle. Background, object
                // and dynamic layers have their collider removed. A reused layer first goes back
                // to the default physics layer and tint.
                this.mapLayers[i].gameObject.SetLayer("Default");
                this.mapLayers[i].color = Color.white;
                if(mapLayer.layerType == StageMapLayer.MapLayerType.MapBGLayer){
                    this.mapLayers[i].GetComponent<TilemapRenderer>().sortingLayerName = "Background";
                    if(this.mapLayers[i].GetComponent<TilemapCollider2D>() != null)
                    {
                        Object.Destroy(this.mapLayers[i].GetComponent<TilemapCollider2D>());
                    }
                }else if(mapLayer.layerType == StageMapLayer.MapLayerType.MapStructureLayer){
                    this.mapLayers[i].gameObject.SetLayer("StageStructure");
                    this.mapLayers[i].GetComponent<TilemapRenderer>().sortingLayerName = "StaticStructure";
                    if(this.mapLayers[i].GetComponent<TilemapCollider2D>() == null)
                    {
                        this.mapLayers[i].gameObject.AddComponent<TilemapCollider2D>();
                    }
                    // Structure tiles are drawn tinted black.
                    this.mapLayers[i].color = Color.black;
                }else if(mapLayer.layerType == StageMapLayer.MapLayerType.MapObjectLayer){
                    this.mapLayers[i].GetComponent<TilemapRenderer>().sortingLayerName = "StaticObject";
                    if(this.mapLayers[i].GetComponent<TilemapCollider2D>() != null)
                    {
                        Object.Destroy(this.mapLayers[i].GetComponent<TilemapCollider2D>());
                    }
                }else{
                    this.mapLayers[i].GetComponent<TilemapRenderer>().sortingLayerName = "DynamicStructure";
                    if(this.mapLayers[i].GetComponent<TilemapCollider2D>() != null)
                    {
                        Object.Destroy(this.mapLayers[i].GetComponent<TilemapCollider2D>());
                    }
                }

                // layerPriority orders layers that share a sorting layer.
                this.mapLayers[i].GetComponent<TilemapRenderer>().sortingOrder = mapLayer.layerPriority;

                // The dictionary key is not used, and the cell's own coordinates place it at z 0.
                // Its tile value is mapped to a palette URI, and the Tile is taken from the asset
                // cache.
                foreach(string cellKey in mapLayer.layerCells.Keys){
                    StageMapCell mapCell = mapLayer.layerCells[cellKey];
                    Vector3Int cellPos = new Vector3Int(mapCell.xCoord,mapCell.yCoord,0);
                    string cellTileKey = this.paletteService.GetTileURI(mapCell.tValue);
                    Tile cellTile = GameSystem.Instance.assetService.LoadAssetFromCache<Tile>(cellTileKey);
                    this.mapLayers[i].SetTile(cellPos,cellTile);
                }
                
                // Yielding here spreads the build with one layer per frame.
                yield return null;
            }

            // Objects are spawned after all layers and before the graph is scanned, so colliders
            // on the masked physics layers exist when the scan runs.
            foreach(int oid in this.mapService.mapData.mapObjects.Keys){
                this.OnObjectCreate(oid);
            }

            // The grid graph is created and configured only once. Later map loads keep these
            // settings and only resize or replace the graph.
            if(AstarPath.active.data.gridGraph == null){
                AstarPath.active.data.AddGraph(typeof(GridGraph));
                GridGraph gridArea = AstarPath.active.data.gridGraph;
                gridArea.cutCorners = false;
                // This rotation lays the grid in the XY plane used by the 2D tilemaps, and
                // collision is tested with 2D rays.
                gridArea.rotation = new Vector3(-90f,270f,90f);
                gridArea.collision.use2D = true;
                gridArea.collision.type = Pathfinding.ColliderType.Ray;
                // Only colliders on these two physics layers take part in the collision check.
                gridArea.collision.mask = LayerMask.GetMask("StageStructure","StageObject");
            }
            
            yield return null;

            // With no stored graph, the grid is sized from the map rectangle. Otherwise the Base64
            // text is decoded, deserialized into the A* data and rescanned.
            if(string.IsNullOrEmpty(this.mapService.mapData.mapNodeGraph)){
                this.CompileNaviData();
            }else{
                byte[] graphData = PackageProcessor.ConvertBase64ToByte(this.mapService.mapData.mapNodeGraph);
                AstarPath.active.data.DeserializeGraphs(graphData);
                AstarPath.active.Scan();
            }
            
            yield return null;

            // Yielding the nested coroutine waits for the confiner to be rebuilt before the map is
            // announced.
            yield return this.UpdateCameraConfiner();

            // Sent only after tiles, objects, graph and confiner are all in place.
            broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation("StageMapOperate","StageMapGenerated"));
        }
    }

    /// <summary>
    /// Fits the grid graph to the map rectangle, whose edges are inclusive cell indices, using
    /// one-unit nodes, then scans it. Example: left 0, right 9, bot 0 and top 5 give a 10 by 6 grid
    /// centered at (5, 3), since (0+9)/2+0.5 = 5 and (5+0)/2+0.5 = 3.
    /// </summary>
    private void CompileNaviData()
    {
        float scene_x = (this.mapService.mapData.stageMapRect.leftEdge + this.mapService.mapData.stageMapRect.rightEdge)/2.0f + 0.5f;
        float scene_y = (this.mapService.mapData.stageMapRect.topEdge + this.mapService.mapData.stageMapRect.botEdge)/2.0f + 0.5f;

        int scene_width = this.mapService.mapData.stageMapRect.rightEdge - this.mapService.mapData.stageMapRect.leftEdge + 1;
        int scene_height = this.mapService.mapData.stageMapRect.topEdge - this.mapService.mapData.stageMapRect.botEdge + 1;

        AstarPath.active.data.gridGraph.center = new Vector3(scene_x,scene_y,0.0f);
        AstarPath.active.data.gridGraph.SetDimensions(scene_width,scene_height,1.0f);
        AstarPath.active.data.gridGraph.Scan();
    }

    /// <summary>
    /// Spawns the prefab for one map object id. The object class picks an asset bundle prefab,
    /// which is placed at the object's position under mapObjectRoot, registered by id and by name,
    /// and then given its map data. An id with no map object does nothing.
    /// </summary>
    private void OnObjectCreate(int id)
    {
        StageMapObject mapObject = this.mapService.mapData.mapObjects.TryGetElement<int,StageMapObject>(id);
        ResourceURI objectRes = null;
        if(mapObject != null){
            switch(mapObject.objectClass){
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_PLAYER_SPAWNER:
                objectRes = new ResourceURI("PlayerSpawner",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ENEMY_SPAWNER:
                objectRes = new ResourceURI("EnemySpawner",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_CONTACT_TRAP:
                objectRes = new ResourceURI("ContactTrap",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_TRAP:
                objectRes = new ResourceURI("ExplosiveTrap",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_DURATIVE_TRAP:
                objectRes = new ResourceURI("DurativeTrap",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MANIPULATE_TRAP:
                objectRes = new ResourceURI("ManipulateTrap",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_FALLDOWN_TRAP:
                objectRes = new ResourceURI("FalldownTrap",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_SPRAYER:
                objectRes = new ResourceURI("ElementSprayer",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_ELEMENT_BOMB:
                objectRes = new ResourceURI("ElementBomb",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_MAGIC_DEVICE:
                objectRes = new ResourceURI("MagicDevice",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EXPLOSIVE_DEVICE:
                objectRes = new ResourceURI("ExplosiveDevice",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_TELEPORT_DEVICE:
                objectRes = new ResourceURI("TeleportDevice",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_EXIT:
                objectRes = new ResourceURI("StageExit",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_DUMMY_SPAWNER:
                objectRes = new ResourceURI("DummySpawner",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_NOTICE_TRIGGER:
                objectRes = new ResourceURI("NoticeTrigger",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_EVENT_TRIGGER:
                objectRes = new ResourceURI("EventTrigger",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_DUMMY_OBJECT:
                objectRes = new ResourceURI("DummyObject",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_ICON:
                objectRes = new ResourceURI("StageIcon",ResourceType.Asset_Bundle);
                break;
                case StageMapObjectConfigs.ENUM_OBJECT_TYPE_STAGE_CAMP_FIRE:
                objectRes = new ResourceURI("CampFire",ResourceType.Asset_Bundle);
                break;
            }
            // A class with no matching case leaves objectRes null, so no object is spawned.
            if(objectRes != null){
                GameObject objectIns = Object.Instantiate(GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(objectRes),this.mapObjectRoot);
                // Assigning a Vector2 to the position sets z to 0.
                objectIns.transform.position = (Vector2) mapObject.objectPosition;
                this.mapObjectCollection[id] = objectIns;
                this.mapObjectNameSearch[mapObject.objectName] = objectIns;

                BaseStageObjectController stageObject = objectIns.GetComponent<BaseStageObjectController>();
                stageObject.SetupObjectData(mapObject);
                stageObject.NotifyUpdate();
            }
        }
    }

    /// <summary>
    /// Runs on StageMapShow. Virtual and autolock input schemes get a ScreenInput on gameCamera
    /// that follows the player character, which must exist by then; other input types are left
    /// unchanged.
    /// </summary>
    private void InitPlayerInput()
    {
        if(GameSystem.Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_VIRTUAL || GameSystem.Instance.gameConfigs.inputType == GlobalConfigs.GAME_INPUT_TYPE_AUTOLOCK){
            ScreenInput screenInput = new ScreenInput(this.gameCamera);

            screenInput.SetupFollowTarget(this.characterManager.PlayerCharacter.transform);

            InputManager.Instance.SetupPlayerInput(screenInput);
        }
    }

    /// <summary>
    /// Reshapes mapConfiner into a rectangle around the map with margins, then hands it to the
    /// camera confiner. Example: left 0, right 20, bot 0, top 10 and orthographic size 8 center it
    /// at (10, 5), with half-height max(5, 8) + 9 = 17 and half-width 10 + 5 = 15.
    /// </summary>
    private IEnumerator UpdateCameraConfiner()
    {
        if(this.mapConfiner != null){
            float scene_x = (this.mapService.mapData.stageMapRect.rightEdge + this.mapService.mapData.stageMapRect.leftEdge)/2.0f;
            float scene_y = (this.mapService.mapData.stageMapRect.botEdge + this.mapService.mapData.stageMapRect.topEdge)/2.0f;

            float scale_y = (this.mapService.mapData.stageMapRect.topEdge - this.mapService.mapData.stageMapRect.botEdge)/2.0f;
            // The half-height is never less than the camera's orthographic size, so the box is at
            // least as tall as the view.
            scale_y = Mathf.Max(scale_y,this.gameCamera.orthographicSize);

            float scale_x = (this.mapService.mapData.stageMapRect.rightEdge - this.mapService.mapData.stageMapRect.leftEdge)/2.0f;

            scale_y += 9;
            scale_x += 5;

            this.mapConfiner.transform.position = new Vector3(scene_x,scene_y);
            Vector2[] pointCoords = new Vector2[4];
            pointCoords[0] = new Vector2(- scale_x,- scale_y);
            pointCoords[1] = new Vector2(- scale_x,scale_y);
            pointCoords[2] = new Vector2(scale_x,scale_y);
            pointCoords[3] = new Vector2(scale_x,- scale_y);

            // Polygon points are local to the confiner's transform, which was just moved to the
            // map center.
            this.mapConfiner.SetPath(0,pointCoords);

            yield return null;
        }
        this.cameraConfiner.m_BoundingShape2D = this.mapConfiner;


        // The confiner caches the shape's path; invalidating it makes the confiner rebuild from
        // the new polygon.
        this.cameraConfiner.InvalidatePathCache();
    }

    /// <summary>
    /// Called on AttackPause broadcasts and ignored while a pause is already running.
    /// </summary>
    private void OnAttackPause()
    {
        if(!this.isAttackPause){
            this.StartCoroutine(this.UpdateAttackPause());
        }
    }

    /// <summary>
    /// Hit pause. The flag is raised at once, the freeze starts a frame later and lasts 0.1 s of
    /// real time, then timeScale returns to 1.
    /// </summary>
    private IEnumerator UpdateAttackPause()
    {
        this.isAttackPause = true;
        yield return null;
        Time.timeScale = 0.0f;
        // WaitForSecondsRealtime counts unscaled time; a scaled wait would never finish while
        // timeScale is 0.
        yield return this.attackPauseDelay;
        Time.timeScale = 1.0f;
        this.isAttackPause = false;
    }

    /// <summary>
    /// Records the clear for OnStageFinish and, outside guide stages, plays the clear jingle
    /// followed by the clear music.
    /// </summary>
    private void CheckStageClear()
    {
        this.isStageClear = true;

        if(!this.mapService.IsCurrentGuideStage()){
            this.StartCoroutine(this.AudioSequenceUpdate("StageClear","ClearMusic"));
        }
    }

    /// <summary>
    /// Runs on StageExit. A Clear target opens the clear window only after a StageClear broadcast,
    /// an Escape target opens it at once, and any other target does nothing.
    /// </summary>
    private void OnStageFinish()
    {
        if(this.mapService.mapData.stageTarget == "Clear"){
            
            if(this.isStageClear){
                WindowUtils.RequestStageClearWindow(this.identifier.TagName);
            }

        }else if(this.mapService.mapData.stageTarget == "Escape"){

            WindowUtils.RequestStageClearWindow(this.identifier.TagName);

        }
    }

    private void OnGameOver()
    {
        this.StartCoroutine(this.AudioSequenceUpdate("GameOver","FailedMusic"));
    }

    /// <summary>
    /// Stops both players and plays the jingle, polling each frame until it ends. It then starts
    /// the given music on bgmPlayer.
    /// </summary>
    private IEnumerator AudioSequenceUpdate(string sfx,string bgm)
    {
        if(this.bgmPlayer != null){
            this.bgmPlayer.Stop();
        }
        if(this.victoryPlayer != null){
            this.victoryPlayer.Stop();
        }

        this.victoryPlayer = AudioManager.Instance.Play("GameSFX",sfx,Vector3.zero);

        while(this.victoryPlayer.source.isPlaying){
            yield return null;
        }

        // A second sequence that waited on the same jingle stops the first one's music.
        if(this.bgmPlayer != null){
            this.bgmPlayer.Stop();
        }
        this.bgmPlayer = AudioManager.Instance.Play("GameBGM",bgm,Vector3.zero);
    }

    /// <summary>
    /// Finds an object spawned from map data by its objectName.
    /// </summary>
    public GameObject FindObjectByName(string name)
    {
        return this.mapObjectNameSearch.TryGetElement<string,GameObject>(name);
    }

    /// <summary>
    /// Dispatches the five registered actions by content string; contents not listed here are
    /// ignored.
    /// </summary>
    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if(msg.BroadcastAction == "GameSystemOperate"){
            if(msg.BroadcastContent == "GameOver"){
                this.OnGameOver();
            }else if(msg.BroadcastContent == "CameraShake"){
                if(this.impulseSource != null){
                    this.impulseSource.GenerateImpulse();
                }
            }else if(msg.BroadcastContent == "AttackPause"){
                this.OnAttackPause();
            }
        }else if(msg.BroadcastAction == "StageMapOperate"){
            // The old map is always cleared before generation of the new one starts.
            if(msg.BroadcastContent == "StageMapLoaded"){
                
                this.ClearCurrentMap();
                this.StartCoroutine(this.GenerateCurrentMap());
                
            }else if(msg.BroadcastContent == "StageMapShow"){

                this.InitPlayerInput();

            }
        }else if(msg.BroadcastAction == "StageOperate"){
            if(msg.BroadcastContent == "StageClear"){
                this.CheckStageClear();
            }else if(msg.BroadcastContent == "StageExit"){
                this.OnStageFinish();
            }
        }else if(msg.BroadcastAction == "TeleportOperate"){
            if(msg.BroadcastContent == "TeleportToTarget"){
                string targetName = msg.GetStringExtra("TargetName");
                // Resolves a named map object to its current position and re-broadcasts it as
                // TeleportToPosition; names that are not found are dropped.
                if(this.mapObjectNameSearch.ContainsKey(targetName)){
                    Vector2 targetPosition = this.mapObjectNameSearch[targetName].transform.position;

                    JsonVector2 position = new JsonVector2(targetPosition.x,targetPosition.y);

                    BroadcastInformation newMsg = BroadcastInformation.CreateInformation("TeleportOperate","TeleportToPosition");
                    newMsg.PutComplexExtra("TargetPosition", position);

                    this.broadcastService.BroadcastInformation(newMsg);
                }
            }
        }else if(msg.BroadcastAction == "StageEventOperate"){
            if(msg.BroadcastContent == "StageExecuteScript"){
                string eventName = msg.GetStringExtra("EventName");

                // The event name selects a script stored in persistent data, which runs on the
                // shared Lua machine.
                string eventScript = this.persistData.GetEventScript(eventName);

                SeldaDex.Framework.CodeMachine.LuaMachine.Machine.ExecuteLuaCode(eventScript,null);
            }
        }
    }

    /// <summary>
    /// Stops both audio players before the base teardown. Each player is skipped when it, or its
    /// game object, compares equal to null.
    /// </summary>
    protected override void Release()
    {
        if(this.bgmPlayer != null && this.bgmPlayer.gameObject != null)
        {
            this.bgmPlayer.Stop();
        }
        if(this.victoryPlayer != null && this.victoryPlayer.gameObject != null)
        {
            this.victoryPlayer.Stop();
        }

        base.Release();
    }
}
