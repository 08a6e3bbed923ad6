using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Data;
using SeldaDex.Services;

/// <summary>
/// 子彈基類，主要為實作子彈碰撞計算
/// </summary>
public abstract class BaseBullet : MonoBehaviour
{
    /// <summary>
    /// 擊中類型：角色本體
    /// </summary>
    public const int ENUM_BULLET_HIT_TYPE_BODY = 0;
    
    /// <summary>
    /// 擊中類型：角色魔力華蓋
    /// </summary>
    public const int ENUM_BULLET_HIT_TYPE_SHIELD_MAGIC = 1;

    /// <summary>
    /// 擊中類型：角色体力華蓋
    /// </summary>
    public const int ENUM_BULLET_HIT_TYPE_SHIELD_PHYSIC = 2;
    
    /// <summary>
    /// 擊中類型：建築物件
    /// </summary>
    public const int ENUM_BULLET_HIT_TYPE_STRUCTURE = 3;

    #region debug使用，僅為了對子彈彈道除錯
    /// <summary>
    /// debug模式
    /// </summary>
    public static bool isDebug = true;

    #endregion

    /// <summary>
    /// 存活狀態
    /// </summary>
    protected bool isAlive = true;

    /// <summary>
    /// 子彈本體資源描述
    /// </summary>
    protected ResourceURI bulletBodyRes;

    /// <summary>
    /// 子彈特效
    /// </summary>
    protected ParticleController bulletBody;

    /// <summary>
    /// 貫通力階數
    /// </summary>
    protected int bulletPhyEffect;

    /// <summary>
    /// 子彈存活秒數
    /// </summary>
    protected WaitForSeconds deathTime;

    /// <summary>
    /// 額外的忽略標籤，在彈道期間要避開之物件標籤
    /// </summary>
    protected HashSet<string> extraIgnoreTags;

    /// <summary>
    /// 存活時間
    /// </summary>
    protected CommonTimer bulletDeathTimer;

    /// <summary>
    /// 開始位置
    /// </summary>
    protected Vector3 startPosition;

    /// <summary>
    /// 子彈初速度
    /// </summary>
    protected Vector3 bulletVelocity;

    /// <summary>
    /// 子彈攻擊力
    /// </summary>
    protected float bulletDamage;

    /// <summary>
    /// 繫結的武器id
    /// </summary>
    protected int bulletWeaponType;

    /// <summary>
    /// 子彈元素
    /// </summary>
    protected int bulletElement;

    /// <summary>
    /// 強化元素
    /// </summary>
    protected int bulletEnhance;

    /// <summary>
    /// 碰撞遮罩
    /// </summary>
    protected LayerMask hitMask;

    /// <summary>
    /// 子彈發射檢查
    /// </summary>
    protected bool isFired;

    /// <summary>
    /// Reused by every frame's ProcessHits and cleared there first, so candidates from an earlier
    /// frame never carry over.
    /// </summary>
    protected PriorityQueue<HitPoint> priorityQueue;

    protected HitPointComparer hitPointComparer;

    /// <summary>
    /// 傷害來源
    /// </summary>
    protected GameObject sourceShooter;
        
    /// <summary>
    /// 靜態彈道忽略標籤
    /// </summary>
    protected static HashSet<string> bulletIgnoreTags = new HashSet<string>();

    /// <summary>
    /// 註冊忽略的標籤
    /// </summary>
    /// <param name="t"></param>
    public static void RegisterIgnorance(string t)
    {
        // The set is static, so a tag added here is skipped by every bullet; adding a tag that is
        // already present changes nothing.
        bulletIgnoreTags.Add(t);

    }

    /// <summary>
    /// 取消忽略的標籤
    /// </summary>
    /// <param name="t"></param>
    public static void UnregisterIgnorance(string t)
    {
        // Removal affects every bullet, but Awake re-adds its built-in tags, so removing one of
        // those lasts only until the next bullet wakes.
        bulletIgnoreTags.Remove(t);

    }

    #region 基底

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {

        //註冊忽略標籤
        RegisterIgnorance("ResourceItem");

        //初始化
        extraIgnoreTags = new HashSet<string>();

        //初始化
        hitPointComparer = new HitPointComparer();

        //初始化
        priorityQueue = new PriorityQueue<HitPoint>(hitPointComparer);

        //預設壽命
        deathTime = new WaitForSeconds(60f);

        //加入全域忽略標籤
        bulletIgnoreTags.Add("TrapExplosive");
        // Every bullet's Awake re-adds these; the HashSet ignores duplicates, so repeating this
        // per instance or listing a tag twice is harmless.
        bulletIgnoreTags.Add("TrapFalldown");
        bulletIgnoreTags.Add("TrapDurative");
        bulletIgnoreTags.Add("ElementSprayer");
        bulletIgnoreTags.Add("DeviceTeleport");
        bulletIgnoreTags.Add("DeviceExplosive");
        bulletIgnoreTags.Add("ResourceItem");
        bulletIgnoreTags.Add("StageEvent");
        bulletIgnoreTags.Add("StageExit");
        bulletIgnoreTags.Add("StageNotice");

        //載入子彈
        PreloadBullet();

    }
    
    /// <summary>
    /// 預載子彈
    /// </summary>
    protected abstract void PreloadBullet();

    /// <summary>
    /// 子彈
    /// </summary>
    void Start()
    {

        //初始化子彈
        InitBullet();

    }
    
    /// <summary>
    /// 初始化子彈
    /// </summary>
    protected abstract void InitBullet();

    #endregion

    /// <summary>
    /// 設定碰撞遮罩
    /// </summary>
    /// <param name="mask">遮罩</param>
    public virtual void SetupHitMask(LayerMask mask)
    {

        hitMask = mask;

    }
    
    #region 生成過程

    /// <summary>
    /// 設定存活時間
    /// </summary>
    /// <param name="time">子彈存活時間</param>
    public virtual void SetupBulletExistTime(float time)
    {

        // Only takes effect before firing, because FireBullet's timer coroutine already waits on
        // the object held at that moment.
        if (!isFired)
        {

            // The wait object is kept and reused by each later firing instead of being made per
            // shot.
            deathTime = new WaitForSeconds(time);

        }

    }

    /// <summary>
    /// 發射子彈
    /// </summary>
    /// <param name="src">子彈來源</param>
    /// <param name="dir">發射方向</param>
    /// <param name="weapon">關聯武器</param>
    /// <param name="element">關聯元素</param>
    /// <param name="enhance">強化元素</param>
    /// <param name="phy">貫通階數</param>
    /// <param name="speed">發射速度</param>
    /// <param name="atk">攻擊力</param>
    public virtual void FireBullet(GameObject src, Vector3 dir,
        int weapon, int element, int enhance, int phy, float speed, float atk)
    {

        //子彈開始存活
        isAlive = true;

        //記錄
        sourceShooter = src;

        //設定子彈繫結的武器
        bulletWeaponType = weapon;

        //設定子彈元素
        bulletElement = element;

        bulletEnhance = enhance;

        //子彈的貫通效果
        bulletPhyEffect = phy;

        //計算子彈初始移動向量
        bulletVelocity = dir * speed;

        //子彈攻擊力
        bulletDamage = atk;

        //完成發射工作
        isFired = true;

        //生成特效體
        GenerateBulletBody();

        //開啟死亡倒數
        StartCoroutine(UpdateDeathTimer());

    }
    
    /// <summary>
    /// 生成子彈特效
    /// </summary>
    protected virtual void GenerateBulletBody() { }

    #endregion

    #region 子彈運行過程

    /// <summary>
    /// 改變子彈速度
    /// </summary>
    /// <param name="dir">方向</param>
    /// <param name="speed">速度</param>
    public virtual void ChangeVelocity(Vector3 dir, float speed) { }

    /// <summary>
    /// 更新子彈
    /// </summary>
    void Update()
    {

        // Nothing moves until FireBullet has run, and movement stops once a hit has ended the
        // bullet.
        if (isAlive && isFired)
        {

            //紀錄開始位置
            startPosition = transform.position;

            //更新子彈移動
            Vector3 moveVec = UpdateBulletMovement();

            //計算本次Scene中的觸碰物件
            RaycastHit2D[] hits = PhysicsCheck(moveVec);

            //處理觸碰結果
            ProcessHits(hits, moveVec);

            //其他事項
            OnAfterMovement();

            //DEBUG
            if (isDebug)
            {

                // Draws only this frame's travel, from the position recorded before moving to the
                // final one.
                Debug.DrawLine(startPosition, transform.position);

            }

        }

    }

    /// <summary>
    /// 碰撞偵測
    /// </summary>
    protected abstract RaycastHit2D[] PhysicsCheck(Vector3 moveVector);
 
    /// <summary>
    /// 碰撞結果
    /// </summary>
    /// <param name="hits">碰撞結果</param>
    protected virtual void ProcessHits(RaycastHit2D[] hits, Vector3 moveVector)
    {

        // A null or empty result falls through to the full, unchecked move below.
        if (hits != null && hits.Length > 0)
        {

            //清空佇列
            priorityQueue.Clear();

            // The array index is queued instead of the hit itself, so the hit is read back from
            // this frame's array.
            for (int i = 0; i < hits.Length ; i++)
            {

                // A hit is dropped if its tag is in either the shared set or this bullet's own
                // set.
                if (!(bulletIgnoreTags.Contains(hits[i].transform.tag) ||
                        extraIgnoreTags.Contains(hits[i].transform.tag)))
                {
                    
                    //加入候選
                    priorityQueue.Enqueue(new HitPoint(i, hits[i].distance));
                }

            }

            //檢查有效長的結果
            while (priorityQueue.Count > 0)
            {

                //取出
                int index = priorityQueue.Dequeue().index;

                //取出
                RaycastHit2D hitObj = hits[index];
                                
                //檢查子彈是否要消滅，並中止判定
                //處理攻擊參數
                if (HitTargetCheck(hitObj))
                {

                    //關閉子彈
                    isAlive = false;

                    //計算本次調整位移
                    moveVector = Vector3.Project(hitObj.point - (Vector2)transform.position, moveVector);
                    //校對
                    transform.position += moveVector;

                    //停止內部動作
                    StopAllCoroutines();

                    //刪除
                    CacheBullet();

                    //停止迴圈
                    break;

                }

            }

            //非死亡狀態且沒消滅，同時跳出迴圈時修正位置
            if (isAlive)
            {

                // Reached when no queued hit ended the bullet, including when every hit was
                // ignored. A stopping hit instead moves it by the hit offset projected onto the
                // move, e.g. move (4,0) from (0,0) with hit point (3,1) gives (3,0), so it halts
                // at the hit.
                transform.position += moveVector;

            }

        }
        else
        {
            
            // With nothing touched, the whole move for this frame is applied.
            transform.position += moveVector;

        }

    }
    
    /// <summary>
    /// 擊中檢查
    /// </summary>
    /// <param name="hit">擊中結果</param>
    protected abstract bool HitTargetCheck(RaycastHit2D hit);
    
    /// <summary>
    /// 子彈運行
    /// </summary>
    protected abstract Vector3 UpdateBulletMovement();

    /// <summary>
    /// 施加物理特效（子彈的特殊效果）
    /// </summary>
    /// <param name="imp">接受外力者，需要有該Component</param>
    /// <param name="dir">施力方向</param>
    /// <param name="force">施力量</param>
    protected virtual void ApplyBulletPhysicEffect(IPhysics imp, Vector2 dir, float force)
    {
        // A target without the component gets no force and no error.
        if (imp != null)
        {

            imp.ImposeForce(dir, force);

        }
    }

    /// <summary>
    /// 取得子彈的擊中資訊
    /// </summary>
    protected virtual int GetDamageSource()
    {

        //取得子彈傷害來源
        if (sourceShooter != null)
        {

            // A player shooter maps to the player source and a monster shooter to the monster source.
            if (GlobalConfigs.CheckPlayerTag(sourceShooter.tag))
            {

                return GlobalConfigs.ENUM_DAMAGE_SOURCE_PLAYER;

            }
            else if (GlobalConfigs.CheckMonsterTag(sourceShooter.tag))
            {

                return GlobalConfigs.ENUM_DAMAGE_SOURCE_MONSTER;

            }

        }

        // -1 when the shooter is gone (a destroyed object also compares equal to null) or has
        // neither tag.
        return -1;

    }

    #endregion
    
    /// <summary>
    /// 偵錯用
    /// </summary>
    /// <param name="moveVector"></param>
    protected virtual void DebugBulletTrail(Vector3 moveVector)
    {
        
        //繪製
        Debug.DrawLine(transform.position - moveVector, transform.position);
        
    }

    /// <summary>
    /// 設定延時
    /// </summary>
    protected virtual IEnumerator UpdateDeathTimer()
    {

        // The lifetime set before firing; a hit calls StopAllCoroutines, which ends this wait
        // early.
        yield return deathTime;

        // Recycles only a fired bullet that no hit has already ended.
        if (isAlive && isFired)
        {

            //回收
            CacheBullet();

        }

    }

    /// <summary>
    /// 快取子彈
    /// </summary>
    protected virtual void CacheBullet()
    {
        
        //清空
        extraIgnoreTags.Clear();
        // A pooled bullet is unfired again, so a lifetime set before its next firing takes effect.
        isFired = false;

        //刪除本體
        Destroy(bulletBody.gameObject);
        //送回對象池
        GameObjectPooler.Instance.CacheObject(gameObject);

    }

    /// <summary>
    /// 更新後動作
    /// </summary>
    protected virtual void OnAfterMovement()
    {
    }

    /// <summary>
    /// 暫存擊中點
    /// </summary>
    public class HitPoint
    {

        /// <summary>
        /// Position in the current frame's hit array, valid only for that frame.
        /// </summary>
        public int index;
        /// <summary>
        /// Taken from RaycastHit2D.distance along the cast.
        /// </summary>
        public float distance;

        public HitPoint(int index, float distance)
        {
            this.index = index;
            this.distance = distance;
        }
    }

    /// <summary>
    /// 擊中點距離比較器
    /// </summary>
    public class HitPointComparer : IComparer<HitPoint>
    {
        /// <summary>
        /// A nearer hit compares as greater than a farther one; which end the queue yields first
        /// depends on PriorityQueue. Equal distances return 0, leaving their order to the queue.
        /// </summary>
        public int Compare(HitPoint x, HitPoint y)
        {

            if (x.distance < y.distance)
            {

                return 1;

            }
            else if (x.distance > y.distance)
            {

                return -1;

            }
            else
            {

                return 0;

            }

        }
    }
}
