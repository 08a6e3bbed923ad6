/*
 * Plays one elemental reaction, either at a point or on a target object. SetupReactionType picks
 * the area scale, effect prefab path and sound for a reaction number. TakeReaction then places
 * this object and starts a coroutine that spawns the scaled effect, waits, plays the sound,
 * releases a pooled area-of-effect point for some reactions, waits again and returns this object
 * to the pool. SetupReactionType must run before TakeReaction, because the coroutine reads the
 * values it sets.
 */
using SeldaDex.Services;
using SeldaDex.Utils;
using System.Collections;
using UnityEngine;

public class ReactionArea : MonoBehaviour
{
    public enum ReactionAnim
    {
        Expand,
        Shrink,
        Blink
    }

    private ParticleController reactionCtrl;

    private Vector3 effectUpDir;

    private int reactionSource;

    private int reaction;

    private int elementEnhance;

    private GameObject reactionTarget;

    private ResourceURI reactionFXRes;

    private ResourceURI aoePointRes;

    private WaitForSeconds effectDelayTimer;

    private float areaSize;

    private string reactSFX;

    private void Awake()
    {
        // One tenth-of-a-second wait is made once and reused for both pauses in every run.
        effectDelayTimer = new WaitForSeconds(0.1f);
        reactionFXRes = new ResourceURI(string.Empty, ResourceType.Asset_Bundle);
        aoePointRes = new ResourceURI("AOEPoint", ResourceType.Asset_Bundle);
    }

    public void SetupReactionType(int type)
    {
        reaction = type;
        // Every reaction type points the effect straight up.
        effectUpDir = Vector3.up;
        // Types outside 0 to 13 match no case, so the size, effect path and sound keep the values
        // from an earlier call.
        switch (reaction)
        {
            // The reactions with a size above 1 (0, 5, 6, 7, 9 and 13) are the ones that also
            // release an area-of-effect point in the coroutine. The size-1 popouts only show an
            // effect.
            case 0:
                areaSize = 5f;
                reactionFXRes.resPath = "NovaGreen";
                reactSFX = "ReactExpansion";
                break;
            case 1:
                areaSize = 1f;
                reactionFXRes.resPath = "FrostPopout";
                reactSFX = "ReactFreeze";
                break;
            case 2:
                areaSize = 1f;
                reactionFXRes.resPath = "DustPopout";
                reactSFX = "ReactSand";
                break;
            case 3:
                areaSize = 1f;
                reactionFXRes.resPath = "LightningPopout";
                reactSFX = "ReactElectric";
                break;
            case 4:
                areaSize = 1f;
                reactionFXRes.resPath = "LiquidPopout";
                reactSFX = "ReactCorruption";
                break;
            case 5:
                areaSize = 5f;
                reactionFXRes.resPath = "NovaBlue";
                reactSFX = "ReactTide";
                break;
            case 6:
                areaSize = 3f;
                reactionFXRes.resPath = "NovaYellow";
                reactSFX = "ReactSwamp";
                break;
            case 7:
                areaSize = 5f;
                reactionFXRes.resPath = "NovaFire";
                reactSFX = "ReactSmoulder";
                break;
            case 8:
                areaSize = 1f;
                reactionFXRes.resPath = "LavaPopout";
                reactSFX = "ReactMelt";
                break;
            case 9:
                areaSize = 5f;
                reactionFXRes.resPath = "NovaGreen";
                reactSFX = "ReactTurbo";
                break;
            case 10:
                areaSize = 1f;
                reactionFXRes.resPath = "WaterPopout";
                reactSFX = "ReactThaw";
                break;
            case 11:
                areaSize = 1f;
                reactionFXRes.resPath = "VaporPopout";
                reactSFX = "ReactVapor";
                break;
            case 12:
                areaSize = 1f;
                reactionFXRes.resPath = "PetrifyPopout";
                reactSFX = "ReactPetrify";
                break;
            case 13:
                areaSize = 3f;
                reactionFXRes.resPath = "NovaFire";
                reactSFX = "ReactDeflagrate";
                break;
        }
    }

    public void TakeReaction(int source, Vector3 position, int enhance)
    {
        reactionSource = source;
        reactionTarget = null;
        elementEnhance = enhance;
        // With a bare position, this object isn't reparented, and the effect is placed at this
        // world position.
        transform.position = position;
        StartCoroutine(UpdateReactionAnimation());
    }

    public void TakeReaction(int source, Transform target, int enhance)
    {
        reactionSource = source;
        reactionTarget = target.gameObject;
        elementEnhance = enhance;
        // This object is parented to the target at its origin so the area follows the target, and
        // the effect is parented there too.
        transform.SetParent(target);
        transform.localPosition = Vector3.zero;
        StartCoroutine(UpdateReactionAnimation());
    }

    private IEnumerator UpdateReactionAnimation()
    {
        GameObject obj = GameSystem.CreateObject(reactionFXRes);
        obj.transform.up = effectUpDir;
        // The scale multiplies the prefab's own scale, so an area size of 5 makes a unit-scale
        // effect five times larger.
        obj.transform.localScale *= areaSize;
        if (reactionTarget != null)
        {
            obj.transform.SetParent(reactionTarget.transform);
            obj.transform.localPosition = Vector3.zero;
        }
        else
        {
            obj.transform.position = transform.position;
        }
        reactionCtrl = obj.GetComponent<ParticleController>();
        reactionCtrl.SetupAutoDestory();
        reactionCtrl.StartPlay();
        // The sound and any area point come a tenth of a second after the effect starts, and the
        // object is returned to the pool a further tenth later.
        yield return effectDelayTimer;
        if (TextUtils.HasData(reactSFX))
        {
            GameSystem.PlaySFX(reactSFX);
        }
        // Each branch picks a pooled area point at this object's position and releases it with
        // this reaction's source and enhancement. The area type and the numeric arguments differ
        // per reaction, as written.
        if (reaction == 0)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Wind_Expansion, 1, elementEnhance, 2f, 10f, 5f);
        }
        else if (reaction == 6)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Swamp_Slowdown, 4, elementEnhance, 2f, 10f, 5f);
        }
        else if (reaction == 5)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Tide_PushOut, 2, elementEnhance, 2f, 20f, 5f);
        }
        else if (reaction == 7)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Smoulder_Burn, 3, elementEnhance, 2f, 25f, 5f);
        }
        else if (reaction == 13)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Deflagrate_Blast, 3, elementEnhance, 2f, 40f, 5f);
        }
        else if (reaction == 9)
        {
            GameObjectPooler.Instance.PickObject(aoePointRes, transform.position).GetComponent<AOEPoint>().ReleaseAOE(reactionSource, AOEPoint.AOEType.Turbo_DragIn, 1, elementEnhance, 2f, 10f, 5f);
        }
        yield return effectDelayTimer;
        // This returns the whole area object to the pool once both waits are over.
        GameObjectPooler.Instance.CacheObject(gameObject);
    }
}
