/*
 * Scene-wide registry of the player, enemies and dummies keyed by integer id, which also detects
 * stage clear and handles several broadcasts. Registering the player points the Cinemachine camera
 * at it. OnUpdate runs a 3-second timer while no enemies are registered and broadcasts
 * StageOperate/StageClear once it completes. Registering an enemy clears that state, and any enemy
 * change restarts the timer. Start subscribes to game, teleport, damage, weapon and element
 * broadcasts and forwards them to the dynamic data service or the player's controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using SeldaDex.Basics;
using SeldaDex.Services.Broadcast;

/// <summary>
/// 游戏场景物体管理器。
/// 游戏场景内物体的生成和销毁管理。
/// </summary>
public class StageCharacterManager : BaseObject
{
	public const string OBJECT_IDENTIFIER = "StageCharacterManager";


	public GameObject PlayerCharacter { get; protected set; }

	public IEnumerable<int> enemyIdentifiers { get { return enemyCollection.Keys; } }

	public IEnumerable<int> dummyIdentifiers { get { return dummyCollection.Keys; } }


	private CinemachineVirtualCamera vCamera;
    private DamageInfoPanel infoPanel;
    private DynamicDataService dynamicData;

    private CommonTimer clearTimer;
    private bool isClear;

    private Dictionary<int, GameObject> enemyCollection = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> dummyCollection = new Dictionary<int, GameObject>();


    protected override void OnAwake()
    {
	    clearTimer = new CommonTimer(3.0f, false);
    }

    protected override void OnStart()
    {
	    infoPanel = SeldaDex.ObjectManagement.FindComponent<DamageInfoPanel>("DamageInfoPanel", "StageScene");

	    vCamera = SeldaDex.ObjectManagement.FindComponent<CinemachineVirtualCamera>("VirtualCamera", "StageScene");

	    dynamicData = GameSystem.Instance.dynamicData;

	    BroadcastFilter broadcastFilter = new BroadcastFilter(new string[] { "GameSystemOperate",
		    "TeleportOperate", "CharacterDamage", 
		    "WeaponChange", "ElementChange" });
	    this.RegisterBroadcastReceiver(broadcastFilter, this.ReceiveBroadcast);
    }

    protected override void OnUpdate()
    {
	    // While any enemy is registered the timer is not advanced, and registering or removing an
	    // enemy resets it.
	    if (!isClear && enemyCollection.Count == 0)
	    {
		    clearTimer.UpdateTimer(Time.deltaTime);

		    if (clearTimer.Done)
		    {
			    //广播游戏通关
			    this.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation(
				    "StageOperate", "StageClear"));

			    clearTimer.ResetTimer();
			    // isClear stops repeat broadcasts until an enemy registers or a GameRestart
			    // broadcast arrives.
			    isClear = true;
		    }
	    }
    }

    /// <summary>
    /// 注册玩家角色相关组件
    /// </summary>
    /// <param name="obj"></param>
    public void RegisterPlayerCharacter(GameObject obj)
    {
	    this.PlayerCharacter = obj;

	    vCamera.Follow = PlayerCharacter.transform;
    }

    /// <summary>
    /// 对象注册
    /// </summary>
    /// <param name="id">对象ID</param>
    /// <param name="obj">对象实例</param>
    public void RegisterEnemyCharacter(int id, GameObject obj)
    {
	    // Uses indexer assignment, so registering an existing id replaces the stored object
	    // instead of throwing.
	    enemyCollection[id] = obj;

	    clearTimer.ResetTimer();
	    isClear = false;
    }

    /// <summary>
    /// 对象注销
    /// </summary>
    /// <param name="id">对象ID</param>
    public void UnregisterEnemyCharacter(int id)
    {
	    // Dictionary.Remove on an unknown id returns false without throwing; the panel is still
	    // told to delete that id.
	    enemyCollection.Remove(id);

	    infoPanel.DeleteEnemyObject(id);

	    // Restarts the countdown so the clear delay is measured from the latest removal.
	    clearTimer.ResetTimer();
    }

    public void RegisterDummyCharacter(int id, GameObject obj)
    {
	    dummyCollection[id] = obj;
    }

    public void UnregisterDummyCharacter(int id)
    {
	    dummyCollection.Remove(id);

	    infoPanel.DeleteDummyObject(id);
    }

    private IEnumerator UpdateStageClearCheck()
    {
	    float timer = 0.0f;
	    // timer drops back to zero on any frame with enemies, so the broadcast needs 3 unbroken
	    // seconds with none registered.
	    while (timer < 3.0f)
	    {
		    timer += Time.deltaTime;

		    if (enemyCollection.Count > 0)
			    timer = 0.0f;

		    yield return null;
	    }

	    //广播游戏通关
	    this.broadcastService.BroadcastInformation(BroadcastInformation.CreateInformation(
		    "StageOperate", "StageClear"));
    }

	public GameObject GetEnemyCharacter(int id)
	{
		return enemyCollection.TryGetElement(id);
	}

	public GameObject GetDummyCharacter(int id)
	{
		return dummyCollection.TryGetElement(id);
	}


	private void ReceiveBroadcast(BroadcastInformation msg)
	{
		if (msg.BroadcastAction == "GameSystemOperate")
		{
			if (msg.BroadcastContent == "GameRestart")
			{
				isClear = false;
			}
		}
		else if (msg.BroadcastAction == "TeleportOperate")
		{
			if (msg.BroadcastContent == "TeleportToPosition")
			{
				// The target arrives as a JsonVector2 extra and is cast to Vector2.
				Vector2 pos = (Vector2)msg.GetComplexExtra<JsonVector2>("TargetPosition");
				StartCoroutine(UpdatePlayerTeleport(pos));
			}
		}
		else if (msg.BroadcastAction == "CharacterDamage")
		{
			if (msg.BroadcastContent == "DamageToMonster")
			{
				var damageSource = msg.GetIntegerExtra("DamageSource");
				// Only direct and reflected-bullet damage heals the player; area-release damage,
				// for example, does not.
				if (damageSource == (int)DamageSource.DirectApproach || damageSource == (int)DamageSource.BulletReflect)
				{
					var damageValue = msg.GetFloatExtra("DamageValue");
					dynamicData.PlayerGetHealthFromDamage(damageValue);
				}
			}
		}
		else if (msg.BroadcastAction == "WeaponChange")
		{
			var weaponType = msg.GetIntegerExtra("WeaponType");
			if (msg.BroadcastContent == "ChangeLeft")
			{
				this.dynamicData.ChangeLeftWeapon(weaponType);
				// Weapon changes also refresh the player's controls and need a registered player;
				// element changes below only update the data service.
				this.PlayerCharacter.GetComponent<PlayerController>().UpdatePlayerLeftWeaponControls();
			}
			else if (msg.BroadcastContent == "ChangeRight")
			{
				this.dynamicData.ChangeRightWeapon(weaponType);
				this.PlayerCharacter.GetComponent<PlayerController>().UpdatePlayerRightWeaponControls();
			}
		}
		else if (msg.BroadcastAction == "ElementChange")
		{
			var elementIndex = msg.GetIntegerExtra("ElementIndex");
			if (msg.BroadcastContent == "ChangeLeft")
			{
				this.dynamicData.ChangeLeftElement(elementIndex);
			}
			else if (msg.BroadcastContent == "ChangeRight")
			{
				this.dynamicData.ChangeRightElement(elementIndex);
			}
		}
	}

	private IEnumerator UpdatePlayerTeleport(Vector2 pos)
	{
		if (PlayerCharacter != null)
		{
			// Waits one frame before moving, and does nothing if no player has been registered.
			yield return null;
			PlayerCharacter.transform.position = pos;
		}
	}
}
