/*
 * Tracks timed physical statuses on a character, each keyed by an int id with a CommonTimer whose
 * length comes from PhysicsStateConfigs, and shows one icon square per status stacked upward.
 * Imposing a status starts or restarts its timer, places a pooled square and applies a visual:
 * freeze and fixed set a mask sprite and tint, while defendless and weakness make the avatar blink
 * red or magenta. Update advances the timers, removes expired statuses, re-stacks the rest and
 * runs the blink. ImposeElement finds reactions between active statuses and an element, throttled
 * by a 1.6 s timer, and reports them through reactionCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SeldaDex.Services;
using UnityEngine;

public class PhysicStatus : MonoBehaviour {
    // 麻痹 (rooted) and 石化 (petrified).
    public const int PALSY = PhysicsStateConfigs.P_STAT_ROOTED;
    public const int PARALYZE = PhysicsStateConfigs.P_STAT_FIXED;

    public SpriteRenderer avatarSprite;
    public SpriteRenderer maskSprite;

    /// <summary>
    /// statusSquares maps each status to its icon, statusQueue holds hidden squares for reuse, and
    /// statusList keeps imposition order, which sets each square's height.
    /// </summary>
    private Dictionary<int, SpriteRenderer> statusSquares;
    private Queue<SpriteRenderer> statusQueue;
    private List<int> statusList;
    private ResourceURI squareRes;

    /// <summary>
    /// Vertical spacing between stacked squares.
    /// </summary>
    private float squareOffset = 0.3f;

    public delegate int GetReaction(int element, int enhance, int source);

    /// <summary>
    /// A key being present means the status is active; the Check methods test only for the key.
    /// </summary>
    private Dictionary<int, CommonTimer> phyStatusTimer;
    private CommonTimer reactionTimer;

    private PersistDataService persistData;
    private AssetService assetService;
    private SpriteAtlasService atlasService;

    // 特殊表现
    private bool isMasked;

    /// <summary>
    /// The blink color is shared by defendless and weakness; while isMasked is set the blink pauses
    /// and the mask tint stays.
    /// </summary>
    private Color currentWinkerColor;
    private bool isWinker;
    private float winkerTimer;

    public event Action<int> statusImposeCallback;
    public event Action<int> statusRemoveCallback;
    public event GetReaction reactionCallback;

    private void Awake() {
        statusSquares = new Dictionary<int, SpriteRenderer>();
        statusQueue = new Queue<SpriteRenderer>();
        squareRes = new ResourceURI("PhysicSquare", ResourceType.Asset_Bundle);
        phyStatusTimer = new Dictionary<int, CommonTimer>();
        // Starts done so the first ImposeElement is not throttled.
        reactionTimer = new CommonTimer(1.6f, true);
        statusList = new List<int>();
    }

    private void Start() {
        persistData = GameSystem.Instance.persistData;
        assetService = GameSystem.Instance.assetService;
        atlasService = GameSystem.Instance.atlasService;
    }

    private void Update() {
        bool needClear = false;
        reactionTimer.UpdateTimer(Time.deltaTime);
        // Expiry is only flagged here; removal waits until after the loop, because RemoveStatus
        // changes phyStatusTimer, which cannot be modified while its keys are being enumerated.
        foreach (int k in phyStatusTimer.Keys) {
            phyStatusTimer[k].UpdateTimer(Time.deltaTime);
            if (phyStatusTimer[k].Done) needClear = true;
        }
        if (needClear) {
            ClearFinishStatus();
        }
        UpdateStatusEffect();
    }

    private void ClearFinishStatus() {
        // RemoveStatus drops the entry from statusList, so i-- rechecks the status that shifted
        // into index i; survivors are re-stacked, e.g. when the first of three expires the others
        // move to y 0 and 0.3.
        for (int i = 0; i < statusList.Count; i++) {
            if (phyStatusTimer[statusList[i]].Done) {
                RemoveStatus(statusList[i]);
                i--;
            }
            else {
                Vector3 offset = Vector3.zero;
                offset.y = i * squareOffset;
                statusSquares[statusList[i]].transform.localPosition = offset;
            }
        } 
    }

    private void UpdateStatusEffect() {
        if (!isMasked) {
            // One blink lasts 1 s: white to the color over 0.5 s, back to white over the next 0.5
            // s, then the timer wraps to 0.
            if (isWinker) {
                // effect
                winkerTimer += Time.deltaTime;
                if (winkerTimer <= 0.5f) {
                    avatarSprite.color = Color.Lerp(Color.white, currentWinkerColor, winkerTimer * 2f);
                }
                else if (winkerTimer <= 1f) {
                    avatarSprite.color = Color.Lerp(currentWinkerColor, Color.white, (winkerTimer - 0.5f) * 2f);
                }
                else {
                    winkerTimer = 0f;
                }
            }
            else {
                // restore
                winkerTimer = 0f;
                // With no mask and no blink the avatar returns to white every frame, which also
                // clears a leftover mask tint.
                avatarSprite.color = Color.white;
            }
        }
        else {
            winkerTimer = 0f;
        }
    }

    public void ImposeStatus(int physicStatus) {
        if (!phyStatusTimer.ContainsKey(physicStatus)) {
            // The duration is read from a table indexed by status id.
            float timeLength = PhysicsStateConfigs.physicStatusTimeList[physicStatus];
            phyStatusTimer[physicStatus] = new CommonTimer(timeLength);
            statusList.Add(physicStatus);
            statusImposeCallback?.Invoke(physicStatus);

            SpriteRenderer statusSquare = PickSquare();
            Vector3 squareOffset = Vector3.zero;
            // A new status goes on top at (count - 1) times the spacing; e.g. the third status
            // sits at y 0.6.
            squareOffset.y = (statusList.Count - 1) * this.squareOffset;
            statusSquare.transform.localPosition = squareOffset; 
            statusSquare.sprite = GetStatusSprite(physicStatus);
            statusSquares[physicStatus] = statusSquare;
        }
        // These run on every call, so re-imposing an active status reapplies its visual and
        // refreshes its full duration.
        ApplyStatusEffect(physicStatus);
        phyStatusTimer[physicStatus].ResetTimer();
    }

    public void RemoveStatus(int physicStatus) {
        if (phyStatusTimer.ContainsKey(physicStatus)) {
            phyStatusTimer[physicStatus].FinishTimer();
            phyStatusTimer.Remove(physicStatus);
            CacheSquare(physicStatus);
            // statusList is updated before RemoveStatusEffect, which checks statusList for the
            // other mask or blink status to fall back to.
            statusList.Remove(physicStatus);
            RemoveStatusEffect(physicStatus);
            statusRemoveCallback?.Invoke(physicStatus);
        }
    }

    public void ImposeElement(int element, int enhance, int source) {
        // After each accepted call, even one with no reactions, further elements are ignored for
        // 1.6 s.
        if (!reactionTimer.Done) return;
        // A set, so two statuses that give the same reaction fire it once.
        HashSet<int> reactionSet = new HashSet<int>();
        foreach (int k in phyStatusTimer.Keys) {
            // Timers that have reached their length but are not yet removed do not react.
            if (!phyStatusTimer[k].Done && persistData.CheckStatusReaction(k, element)) {
                reactionSet.Add(persistData.GetStatusReaction(k, element));
            }
        }
        foreach (int i in reactionSet) {
            // The value returned by the subscriber is not used here.
            reactionCallback(i, enhance, source);
        }
        reactionTimer.ResetTimer();
    }

    /// <summary>
    /// Freeze, knockdown and fixed block operation, but only freeze and fixed block animation, so a
    /// knocked-down character still animates.
    /// </summary>
    public bool CheckCanOperate() {
        return !phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_FREEZE) &&
            !phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_KNOCKDOWN) &&
            !phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_FIXED);
    }

    public bool CheckCanAnimate() {
        return !phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_FREEZE) &&
            !phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_FIXED);
    }

    public bool CheckSlowDown() {
        return phyStatusTimer.ContainsKey(PhysicsStateConfigs.P_STAT_SLOW);
    }

    /// <summary>
    /// Freeze and fixed share the one mask sprite, so the later call wins; defendless and weakness
    /// share the one blink color the same way.
    /// </summary>
    private void ApplyStatusEffect(int status) {
        string atlasName = "CharacterBase";
        if (status == PhysicsStateConfigs.P_STAT_FREEZE) {
            string imageName = "EffectIceup";
            maskSprite.sprite = atlasService.GetSprite(atlasName, imageName);
            avatarSprite.color = Color.cyan;
            isMasked = true;
        }
        else if (status == PhysicsStateConfigs.P_STAT_FIXED) {
            string imageName = "EffectPetrify";
            maskSprite.sprite = atlasService.GetSprite(atlasName, imageName);
            avatarSprite.color = Color.gray;
            isMasked = true;
        }
        else if (status == PhysicsStateConfigs.P_STAT_DEFENDLESS) {
            currentWinkerColor = Color.red;
            isWinker = true;
        }
        else if (status == PhysicsStateConfigs.P_STAT_WEAKNESS) {
            currentWinkerColor = Color.magenta;
            isWinker = true;
        }
    }

    private void RemoveStatusEffect(int status) {
        if (status == PhysicsStateConfigs.P_STAT_FREEZE) {
            // The two mask statuses share maskSprite, so when one ends while the other remains,
            // the remaining one's mask and tint are reapplied.
            if (statusList.Contains(PhysicsStateConfigs.P_STAT_FIXED)) {
                ApplyStatusEffect(PhysicsStateConfigs.P_STAT_FIXED);
            }
            else {
                // The avatar color is not reset here; UpdateStatusEffect sets it to white on the
                // next frame once no mask or blink remains.
                maskSprite.sprite = null;
                isMasked = false;
            }
        }
        else if (status == PhysicsStateConfigs.P_STAT_FIXED) {
            if (statusList.Contains(PhysicsStateConfigs.P_STAT_FREEZE)) {
                ApplyStatusEffect(PhysicsStateConfigs.P_STAT_FREEZE);
            }
            else {
                maskSprite.sprite = null;
                isMasked = false;
            }
        }
        else {
            // The blink is set even while masked, so it does not outlive its status.
            if (status == PhysicsStateConfigs.P_STAT_DEFENDLESS) {
                if (statusList.Contains(PhysicsStateConfigs.P_STAT_WEAKNESS)) {
                    currentWinkerColor = Color.magenta;
                }
                else {
                    isWinker = false;
                }
            }
            else if (status == PhysicsStateConfigs.P_STAT_WEAKNESS) {
                if (statusList.Contains(PhysicsStateConfigs.P_STAT_DEFENDLESS)) {
                    currentWinkerColor = Color.red;
                }
                else {
                    isWinker = false;
                }
            }
        }
    }

    private SpriteRenderer PickSquare() {
        SpriteRenderer square;
        // Hidden squares are reused before any new one is loaded and created under this transform.
        if (statusQueue.Count > 0) {
            square = statusQueue.Dequeue();
            square.gameObject.SetActive(true);
        }
        else {
            GameObject sqaureObject = Instantiate(
                assetService.LoadAssetByURI<GameObject>(squareRes),
                transform);
            sqaureObject.transform.localPosition = Vector3.zero;
            square = sqaureObject.GetComponent<SpriteRenderer>();
        }
        return square;
    }

    private void CacheSquare(int status) {
        SpriteRenderer square = statusSquares[status];
        statusSquares.Remove(status);
        square.gameObject.SetActive(false);
        statusQueue.Enqueue(square);
    }

    private Sprite GetStatusSprite(int status) {
        string atlasName = "CommonIcon";
        // E.g. status 4 gives the sprite name IconStatus_4 in the CommonIcon atlas.
        string spriteName = string.Format("{0}{1}", "IconStatus_", status); 
        return atlasService.GetSprite(atlasName, spriteName);
    }

}
