/*
 * Base for area-magic weapons. Each attack takes a MagicArea from the object pool at the attack
 * point and gives it the hit mask, radius, element, enhancement and current damage. It then
 * releases the area with the subclass's magic type and the owner.
 */
using UnityEngine;
using SeldaDex;
using SeldaDex.Services;

public abstract class BaseMagicWeapon : BaseWeapon
{
    protected int magicPhyEffect;
    protected float magicRadius;
    protected ResourceURI magicAreaRes;

    public BaseMagicWeapon(GameObject owner, float delay) : base(owner, delay)
    {

    }

    protected override void OnAttack(Vector2 pos, Vector2 dir)
    {
        var area = GameObjectPooler.Instance.PickObject(magicAreaRes, pos).GetComponent<MagicArea>();
        area.SetupHitMask(hitMask);
        area.SetupMagic(magicRadius, weaponElement, magicEnhance, GetDamage());
        area.ReleaseMagic(GetMagicType(), weaponOwner, null);
    }

    protected abstract MagicArea.MagicType GetMagicType();
}
