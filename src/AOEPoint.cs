/*
 * Applies an area effect centred on this object's position to everything inside a circle.
 * ReleaseAOE stores the caller's parameters and uses the type to choose a particle resource. If
 * there is a resource, StartMagicNova spawns it and starts UpdateAOE from the effect's 0.1 event;
 * otherwise it starts UpdateAOE straight away. Each scan collects colliders on three layers and
 * filters them by allegiance into a body set and a physics set. Blast, shrink and stun types act
 * once; the other types act in pulses until aoeTime runs out. After that, the object marks itself
 * inactive and hands itself to GameObjectPooler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;

public class AOEPoint : MonoBehaviour
{
    /// <summary>
    /// The CheckType helpers group these values. Wind_Expansion and Deflagrate_Blast have no case
    /// in SetupEffectRes, so they get no visual effect and act as blasts.
    /// </summary>
    public enum AOEType
    {
        Common_Damage = 0,
        Common_Slow = 1,
        Common_Blast = 2,
        Common_Shrink = 3,
        Common_PushOut = 4,
        Common_DragIn = 5,
        Common_Stun = 6,
        Wind_Expansion = 7,
        Tide_PushOut = 8,               // 潮汐：推出圈
        Swamp_Slowdown = 9,             // 沼泽：减速圈
        Smoulder_Burn = 10,             // 余烬：持续伤害 
        Turbo_DragIn = 11,              // 戾风：进入后拉入
        Deflagrate_Blast = 12,          // 炸爆：爆炸
    }

    public bool isActive { get; private set; }                  // 激活状态
    /// <summary>
    /// Both periodic branches use this value. The check is a strict greater-than and time advances
    /// in frame steps, so pulses come a little more than one second apart.
    /// </summary>
    public const float AOE_EFFECT_INTERVAL = 1.0f;              // 伤害间隔，1秒
    private ResourceURI aoeEffectRes;                           // 对象特效资源
    private ParticleController aoeEffect;                       // 对象特效控制器
    // 容器变量
    private HashSet<IBody> targetBodyImps;                      // Body生命控制
    private HashSet<IPhysics> targetPhysicsImps;                // 物理碰撞控制
    // 塔传入变量
    private int aoeSource;
    private AOEType aoeType;
    private int aoeElement;
    private int aoeEnhance;
    private float aoeRadius;                                    // 区域半径
    private float aoeDamage;                                    // 区域伤害
    /// <summary>
    /// UpdateAOE sets this before each use: 20 for one-shot types and 5 for periodic ones. It is
    /// the upper clamp on the force each target receives.
    /// </summary>
    private float phyForce;                                     // 施加力度
    private float aoeTime;                                      // 作用时间
    private LayerMask aoeMask;                                  // 层次覆盖检查
    #region 内部函数
    // 初始化
    void Awake()
    {
        // The URI is created once per component, and each release only overwrites resPath, so a
        // pooled object reuses it.
        aoeEffectRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        targetBodyImps = new HashSet<IBody>();
        targetPhysicsImps = new HashSet<IPhysics>();
        // Only colliders on these three layers are found by the overlap queries.
        aoeMask = LayerMask.GetMask("StageObject", "Enemy", "Player");
    }
    // 释放特效方法
    public void ReleaseAOE(int source, AOEType aType, int element, int enhance, float radius, float damage, float time = 5.0f)
    {
        aoeSource = source;
        aoeType = aType;
        aoeElement = element;
        aoeEnhance = enhance;
        aoeRadius = radius;
        aoeDamage = damage;
        aoeTime = time;
        // 设置特效资源
        SetupEffectRes();
        // 启动开关
        StartMagicNova();
    }
    // 设置特效资源名
    void SetupEffectRes()
    {
        // Common types append the element number to a prefix, so element 2 gives
        // "SlowdownField_2". Common_Stun shares the blast effect. Any unlisted type gets an empty
        // path, which makes StartMagicNova skip the visual.
        switch (aoeType)
        {
            case AOEType.Common_Damage:
                aoeEffectRes.resPath = string.Format("{0}{1}", "DurativeArea_", aoeElement);
                break;
            case AOEType.Common_Slow:
                aoeEffectRes.resPath = string.Format("{0}{1}", "SlowdownField_", aoeElement);
                break;
            case AOEType.Common_Blast:
            case AOEType.Common_Stun:
                aoeEffectRes.resPath = string.Format("{0}{1}", "BlastField_", aoeElement);
                break;
            case AOEType.Common_Shrink:
                aoeEffectRes.resPath = string.Format("{0}{1}", "ShrinkField_", aoeElement);
                break;
            case AOEType.Common_DragIn:
                aoeEffectRes.resPath = string.Format("{0}{1}", "DragInField_", aoeElement);
                break;
            case AOEType.Common_PushOut:
                aoeEffectRes.resPath = string.Format("{0}{1}", "PushOutField_", aoeElement);
                break;
            case AOEType.Swamp_Slowdown:
                aoeEffectRes.resPath = "SwampSlowdown";
                break;
            case AOEType.Tide_PushOut:
                aoeEffectRes.resPath = "MagicField";
                break;
            case AOEType.Smoulder_Burn:
                aoeEffectRes.resPath = "SmoulderBurn";
                break;
            case AOEType.Turbo_DragIn:
                aoeEffectRes.resPath = "TurboArea";
                break;
            default:
                aoeEffectRes.resPath = string.Empty;
                break;
        }
    }
    // 开启护盾
    void StartMagicNova()
    {
        isActive = true;
        if (TextUtils.HasData(aoeEffectRes.resPath))
        {
            // 资源生成
            GameObject objVFX = GameSystem.CreateObject(aoeEffectRes);
            objVFX.transform.position = transform.position;
            // 放大尺寸
            objVFX.transform.localScale *= (aoeRadius * 2f);
            // 获取特效控制器
            aoeEffect = objVFX.GetComponent<ParticleController>();
            // The area first acts when the effect raises its 0.1 event, not on the frame it
            // spawns.
            aoeEffect.RegisterEvent(0.1f, MagicNovaDoneCallback);
            aoeEffect.SetupAutoDestory();
            aoeEffect.StartPlay();
        }
        else
        {
            StartCoroutine(UpdateAOE());
        }
    }
    // 魔法阵开启后回调
    private void MagicNovaDoneCallback(GameObject vfx)
    {
        StartCoroutine(UpdateAOE());
    }
    // 更新护盾作用
    IEnumerator UpdateAOE()
    {
        UpdateImps(Physics2D.OverlapCircleAll(transform.position, aoeRadius, aoeMask));
        // One-shot branch: it scans once, then applies force or status and damage a single time.
        if (CheckTypeBlast() || CheckTypeShrink() || CheckTypeStun())
        {
            phyForce = 20f;
            ImposePhysicsEffect();
            ImposeElementEffect();
        }
        // 一段时间作用
        else if (CheckTypeDragIn() || CheckTypePushOut() || CheckTypeSlowdown())
        {
            // 总体作用计时器
            float aoeTimer = 0f;
            // 计算能量控制计时器
            float innerTimer = AOE_EFFECT_INTERVAL;
            phyForce = 5f;
            while (aoeTimer < aoeTime)
            {
                aoeTimer += Time.deltaTime;
                innerTimer += Time.deltaTime;
                if (innerTimer > AOE_EFFECT_INTERVAL)
                {
                    UpdateImps(Physics2D.OverlapCircleAll(transform.position, aoeRadius, aoeMask));
                    ImposePhysicsEffect();
                    ImposeElementEffect();
                    innerTimer = 0;
                }
                yield return null;
            }
            aoeEffect.StopPlay();
        }
        else if (aoeType == AOEType.Smoulder_Burn || aoeType == AOEType.Common_Damage)
        {
            // Here innerTimer measures the total duration and aoeTimer drives the pulses, the
            // reverse of the names in the branch above. aoeTimer starts at the interval, so the
            // first pulse comes on the first frame.
            float innerTimer = 0f;
            float aoeTimer = AOE_EFFECT_INTERVAL;
            while (innerTimer < aoeTime)
            {
                innerTimer += Time.deltaTime;
                aoeTimer += Time.deltaTime;
                if (aoeTimer > AOE_EFFECT_INTERVAL)
                {
                    UpdateImps(Physics2D.OverlapCircleAll(transform.position, aoeRadius, aoeMask));
                    ImposeElementEffect();
                    aoeTimer = 0;
                }
                yield return null;
            }
            aoeEffect.StopPlay();
        }
        yield return null;
        // isActive stays true for one more frame before the object goes back to the pool.
        isActive = false;
        GameObjectPooler.Instance.CacheObject(gameObject);
    }
    // Check Imps
    void UpdateImps(Collider2D[] targets)
    {
        // The sets hold only what is inside the circle at this scan, so targets that have left
        // stop being affected.
        targetBodyImps.Clear();
        targetPhysicsImps.Clear();
        foreach (Collider2D coll in targets)
        {
            IBody tBody = null;
            IPhysics tPhysics = null;
            // 怪物标签
            if (GlobalConfigs.CheckMonsterTag(coll.tag))
            {
                // 敌我范围过滤
                if (aoeSource != GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER)
                {
                    tBody = coll.GetComponent<IBody>();
                    tPhysics = coll.GetComponent<IPhysics>();
                }
            }
            // 玩家标签
            else if (GlobalConfigs.CheckPlayerTag(coll.tag))
            {
                // 敌我范围过滤
                if (aoeSource != GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER)
                {
                    tBody = coll.GetComponent<IBody>();
                    tPhysics = coll.GetComponent<IPhysics>();
                }
            }
            else
            {
                tBody = coll.GetComponent<IBody>();
                tPhysics = coll.GetComponent<IPhysics>();
            }
            if (tBody != null)
                targetBodyImps.Add(tBody);
            if (tPhysics != null)
                targetPhysicsImps.Add(tPhysics);
        }
    }
    // 持续力作用方式
    void ImposePhysicsEffect()
    {
        foreach (IPhysics target in targetPhysicsImps)
        {
            if (target != null)
            {
                // 减速
                if (CheckTypeSlowdown())
                {
                    target.ImposeStatus(PhysicsStateConfigs.P_STAT_SLOW);
                    continue;
                }
                else if (CheckTypeDragIn() || CheckTypeShrink())
                {
                    Vector2 diff = (Vector2)transform.position - target.GetCoordinate();
                    if (diff.magnitude == 0.0f)
                    {
                        // At zero distance a target sitting exactly on the centre gets a zero
                        // force rather than a normalized zero vector.
                        target.ImposeForce(Vector2.zero, 0f);
                    }
                    else
                    {
                        target.ImposeForce(diff.normalized, Mathf.Clamp(aoeRadius * 1.0f / diff.magnitude, 1f, phyForce));
                    }
                    continue;
                }
                else if (CheckTypePushOut() || CheckTypeBlast())
                {
                    Vector2 diff = target.GetCoordinate() - (Vector2)transform.position;
                    if (diff.magnitude == 0.0f)
                    {
                        // A target exactly at the centre has no direction to be pushed in, so it
                        // gets a random direction at full phyForce.
                        target.ImposeForce(NumberUtils.RandomVector2().normalized, phyForce);
                    }
                    else
                    {
                        target.ImposeForce(diff.normalized, Mathf.Clamp(aoeRadius * 1.0f / diff.magnitude, 1f, phyForce));
                    }
                    continue;
                }
                else if (CheckTypeStun())
                {
                    // The stun type applies a knockdown status rather than a force.
                    target.ImposeStatus(PhysicsStateConfigs.P_STAT_KNOCKDOWN);
                    continue;
                }
            }
        }
    }
    // 效应类作用方式
    void ImposeElementEffect()
    {
        foreach (IBody target in targetBodyImps)
        {
            if (target != null)
                target.TakeDamage(aoeElement, aoeEnhance, aoeDamage, GetDamageSource());
        }
    }
    // 获得伤害来源，排除自身伤害（目前暂不排除）
    protected virtual int GetDamageSource()
    {
        // A negative source gives -1 (unknown). A player source gives AOE_PLAYER, a monster source
        // AOE_MONSTER, and any other non-negative value STAGE.
        if (aoeSource >= 0)
        {
            if (aoeSource == GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER)
            {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_AOE_PLAYER;
            }
            else if (aoeSource == GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER)
            {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_AOE_MONSTER;
            }
            else
            {
                return GlobalConfigs.ENUM_DAMAGE_SOURCE_STAGE;
            }
        }
        return -1;
    }

    // 检查类型
    bool CheckTypeBlast() {
        // Wind_Expansion and Deflagrate_Blast count as blasts here, so they push outward once with
        // force up to 20.
        return aoeType == AOEType.Common_Blast || aoeType == AOEType.Deflagrate_Blast || aoeType == AOEType.Wind_Expansion;
    }

    bool CheckTypeShrink() {
        return aoeType == AOEType.Common_Shrink;
    }

    bool CheckTypeSlowdown() {
        return aoeType == AOEType.Common_Slow || aoeType == AOEType.Swamp_Slowdown;
    }

    bool CheckTypeStun() {
        return aoeType == AOEType.Common_Stun;
    }

    bool CheckTypeDragIn() {
        return aoeType == AOEType.Common_DragIn || aoeType == AOEType.Turbo_DragIn;
    }

    bool CheckTypePushOut() {
        return aoeType == AOEType.Common_PushOut || aoeType == AOEType.Tide_PushOut;
    }
    #endregion
}
