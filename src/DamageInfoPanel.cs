/*
 * Keeps one floating-text launcher above each enemy or dummy within 12 units of the player, plus
 * one on the player once the stage map is shown. Each frame OnUpdate compares 2D distances to the
 * player. It takes a launcher from a pool of inactive ones when a character comes in range, and
 * returns it when the character leaves range or is deleted. It then projects every followed target
 * through the game camera and the UI camera into this panel's local space. Broadcast messages pick
 * the launcher by character id and the colour by message kind, and text for a character without a
 * launcher is dropped.
 */
using System.Collections.Generic;
using SeldaDex;
using SeldaDex.Basics;
using SeldaDex.Services;
using SeldaDex.Services.Broadcast;
using UnityEngine;

public class DamageInfoPanel : BaseView
{
    public const string OBJECT_IDENTIFIER = "DamageInfoPanel";
    
    public Camera UICamera;
    public Camera GameCamera;

    private StageCharacterManager characterManager;
    /// <summary>
    /// Launchers in use, keyed by enemy or dummy identifier or by the player's instance ID, with at
    /// most one entry per id.
    /// </summary>
    private Dictionary<int,LauncherInfo> launcherColloection;
    /// <summary>
    /// Inactive launchers kept for reuse by PickLauncher; CacheLauncher puts them back here.
    /// </summary>
    private Queue<LauncherInfo> launcherQueue;

    private ResourceURI launcherRes;

    protected override void LoadMembers()
    {
        base.LoadMembers();
        launcherRes = new ResourceURI("Prefabs/UIComponents/InfoLauncher", ResourceType.Build_in);
        launcherColloection = new Dictionary<int, LauncherInfo>();
        launcherQueue = new Queue<LauncherInfo>();
    }

    protected override void PostLoad()
    {
        base.PostLoad();
        // Looked up once here; if it is not found, OnUpdate and RegisterPlayerLauncher do nothing.
        characterManager = ObjectManagement.FindComponent<StageCharacterManager>("StageCharacterManager", "StageScene");
        // Both actions that ReceiveBroadcast handles must be listed here, or their messages never
        // arrive.
        var filter = new BroadcastFilter("StageMapOperate", "StageInfoTextShow");
        RegisterBroadcastReceiver(filter, ReceiveBroadcast);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (characterManager != null && characterManager.PlayerCharacter != null)
        {
            var playerObj = characterManager.PlayerCharacter;
            foreach (var id in characterManager.enemyIdentifiers)
            {
                var enemyObj = characterManager.GetEnemyCharacter(id);
                if (enemyObj != null)
                {
                    // The cast to Vector2 drops z, so depth is ignored; an offset of (9, 9, 5) has
                    // magnitude about 12.73 and counts as out of range.
                    var distance = (Vector2)(enemyObj.transform.position - playerObj.transform.position);
                    // A character already in range with a launcher, or out of range without one,
                    // is left as it is, so no id gets a second launcher from this loop.
                    if (distance.magnitude < 12f && !launcherColloection.ContainsKey(id))
                    {
                        var launcher = PickLauncher(id);
                        launcher.followTarget = enemyObj.transform;
                    }
                    else if(distance.magnitude >= 12f && launcherColloection.ContainsKey(id))
                    {
                        CacheLauncher(id);
                    }
                }
            }
            foreach (var id in characterManager.dummyIdentifiers)
            {
                var dummyObj = characterManager.GetDummyCharacter(id);
                if (dummyObj != null)
                {
                    var distance = (Vector2)(dummyObj.transform.position - playerObj.transform.position);
                    if (distance.magnitude < 12f && !launcherColloection.ContainsKey(id))
                    {
                        var launcher = PickLauncher(id);
                        launcher.followTarget = dummyObj.transform;
                    }
                    else if(distance.magnitude >= 12f && launcherColloection.ContainsKey(id))
                    {
                        CacheLauncher(id);
                    }
                }
            }
            // Nothing is added or removed in this loop, so enumerating the keys directly is
            // allowed.
            foreach (var id in launcherColloection.Keys)
            {
                var launcherInfo = launcherColloection[id];
                var worldPosition = launcherInfo.followTarget.position;
                // Raise the anchor 0.75 world units above the target's pivot.
                worldPosition.y += 0.75f;
                var screenPosition = RectTransformUtility.WorldToScreenPoint(GameCamera, worldPosition);
                Vector2 localPosition;
                // When the screen point can't be mapped onto the panel's rectangle plane, the
                // launcher keeps its last position.
                if(RectTransformUtility.ScreenPointToLocalPointInRectangle(viewTransform, screenPosition, UICamera, out localPosition))
                {
                    launcherInfo.launcher.SetupAnchoredPosition(localPosition);
                }
            }
        }
    }

    private void RegisterPlayerLauncher()
    {
        if (characterManager != null && characterManager.PlayerCharacter != null)
        {
            var playerObj = characterManager.PlayerCharacter;
            // Keyed by the player's instance ID; the distance loops in OnUpdate visit only enemy
            // and dummy identifiers.
            var launcher = PickLauncher(playerObj.GetInstanceID());
            launcher.followTarget = characterManager.PlayerCharacter.transform;
        }
    }

    /// <summary>
    /// Returns the launcher for a removed character to the pool; an id with no launcher is ignored,
    /// which keeps CacheLauncher's lookup from throwing.
    /// </summary>
    public void DeleteEnemyObject(int id)
    {
        if (launcherColloection.ContainsKey(id))
        {
            CacheLauncher(id);
        }
    }

    public void DeleteDummyObject(int id)
    {
        if (launcherColloection.ContainsKey(id))
        {
            CacheLauncher(id);
        }
    }

    /// <summary>
    /// Reuses a pooled launcher when one exists, otherwise instantiates the prefab under this panel
    /// with zero local position and unit scale so its anchored positions are in this panel's space.
    /// The entry for id is overwritten, and callers set followTarget afterwards.
    /// </summary>
    private LauncherInfo PickLauncher(int id)
    {
        LauncherInfo result;
        if (launcherQueue.Count > 0)
        {
            result = launcherQueue.Dequeue();
            result.instanceID = id;
            result.launcher.gameObject.SetActive(true);
        }
        else
        {
            var obj = GameSystem.CreateObject(launcherRes);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            result = new LauncherInfo(id, obj.GetComponent<InfoLauncher>());
        }
        launcherColloection[id] = result;
        return result;
    }

    /// <summary>
    /// The id must be present, since the dictionary indexer throws KeyNotFoundException otherwise;
    /// every caller checks ContainsKey first. Clearing texts before deactivating keeps a reused
    /// launcher from showing texts queued for its previous character.
    /// </summary>
    private void CacheLauncher(int id)
    {
        var launcherInfo = launcherColloection[id];
        if (launcherInfo.launcher != null)
        {
            launcherInfo.launcher.GetComponent<InfoLauncher>().ClearTextItems();
            launcherInfo.launcher.gameObject.SetActive(false);
        }
        // instanceID equals id here because PickLauncher stores the launcher under the same id it
        // writes to instanceID.
        launcherColloection.Remove(launcherInfo.instanceID);
        launcherQueue.Enqueue(launcherInfo);
    }

    /// <summary>
    /// Common text is grey; a character without a launcher drops the message.
    /// </summary>
    private void ShowCommonInfo(int id, string content)
    {
        if (launcherColloection.ContainsKey(id))
        {
            var color = Color.gray;
            launcherColloection[id].launcher.ShowTextInfo(content, color);
        }
    }

    private void ShowDamageInfo(int id, int type, string content)
    {
        if (launcherColloection.ContainsKey(id))
        {
            var color = Color.black;
            // Types missing from the colour table fall back to black; the reaction and status
            // methods below follow the same pattern with their own tables.
            if (GameSystem.Instance.persistData.elementColors.ContainsKey(type))
            {
                color = GameSystem.Instance.persistData.elementColors[type];
            }            
            launcherColloection[id].launcher.ShowTextInfo(content, color);
        }
    }

    private void ShowReactionInfo(int id, int type, string content)
    {
        if (launcherColloection.ContainsKey(id))
        {
            var color = Color.black;
            if (GameSystem.Instance.persistData.reactionColors.ContainsKey(type))
            {
                color = GameSystem.Instance.persistData.reactionColors[type];
            }            
            launcherColloection[id].launcher.ShowTextInfo(content, color);
        }
    }

    private void ShowStatusInfo(int id, int type, string content)
    {
        if (launcherColloection.ContainsKey(id))
        {
            var color = Color.black;
            if (GameSystem.Instance.persistData.statusColors.ContainsKey(type))
            {
                color = GameSystem.Instance.persistData.statusColors[type];
            }            
            launcherColloection[id].launcher.ShowTextInfo(content, color);
        }
    }

    private void ShowHealInfo(int id, string content)
    {
        if (launcherColloection.ContainsKey(id))
        {
            // Heal text is always green, with no type lookup.
            var color = Color.green;
            launcherColloection[id].launcher.ShowTextInfo(content, color);
        }
    }

    /// <summary>
    /// Text messages read the character id from the EnemyObjectID extra; it must match a launcher
    /// key, or the Show methods ignore the message. Unknown contents under either action have no
    /// effect.
    /// </summary>
    private void ReceiveBroadcast(BroadcastInformation msg)
    {
        if (msg.BroadcastAction == "StageInfoTextShow")
        {
            if(msg.BroadcastContent == "ShowCommonText")
            {
                var id = msg.GetIntegerExtra("EnemyObjectID");
                var str = msg.GetStringExtra("StageInfoText");
                ShowCommonInfo(id, str);
            }
            else if(msg.BroadcastContent == "ShowDamageText")
            {
                var id = msg.GetIntegerExtra("EnemyObjectID");
                var type = msg.GetIntegerExtra("DamageType");
                var str = msg.GetStringExtra("StageInfoText");
                ShowDamageInfo(id, type, str);
            }
            else if(msg.BroadcastContent == "ShowReactionText")
            {
                var id = msg.GetIntegerExtra("EnemyObjectID");
                var type = msg.GetIntegerExtra("ReactionType");
                var str = msg.GetStringExtra("StageInfoText");
                ShowReactionInfo(id, type, str);
            }
            else if (msg.BroadcastContent == "ShowStatusText")
            {
                var id = msg.GetIntegerExtra("EnemyObjectID");
                var type = msg.GetIntegerExtra("StatusType");
                var str = msg.GetStringExtra("StageInfoText");
                ShowStatusInfo(id, type, str);
            }
            else if (msg.BroadcastContent == "ShowHealText")
            {
                var id = msg.GetIntegerExtra("EnemyObjectID");
                var str = msg.GetStringExtra("StageInfoText");
                ShowHealInfo(id, str);
            }
        }
        else if(msg.BroadcastAction == "StageMapOperate")
        {
            if (msg.BroadcastContent == "StageMapShow")
            {
                // The player launcher is created through ExecuteNext instead of inline; it needs
                // characterManager.PlayerCharacter to be set when it runs.
                ExecuteNext(RegisterPlayerLauncher);
            }
        }
    }

    /// <summary>
    /// Pairs a pooled launcher with the id it serves and the transform it follows; followTarget is
    /// set by callers after PickLauncher and is not cleared when the launcher is pooled.
    /// </summary>
    public class LauncherInfo
    {
        public int instanceID;
        public Transform followTarget;
        public InfoLauncher launcher;
        public LauncherInfo(int id, InfoLauncher launcher)
        {
            this.instanceID = id;
            this.launcher = launcher;
        }
    }
}
