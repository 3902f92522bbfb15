/*
 * Drives a tank's aiming pointer. Start caches the Player, CastSkill and Movable components and
 * the Direction child transforms, hides the aiming tips on tanks that are not the main role, and
 * starts loading the limit sprite. Each frame refreshGunAngle, for the main role only, shows the
 * limit sprite while the gun is pushed against an angle bound and rotates the pointer to hull
 * angle plus gun angle. initGunAnglePointer places the Max and Min markers the same way.
 */
using UnityEngine;
using System.Collections;

public class TankPointer : MonoBehaviour
{
    private Sprite normalSprite;
    public Sprite limitSprite;

    private SpriteRenderer pointerRenderer;

    private Transform firePointer;
    private Transform fireTips;
    private Transform maxPointer;
    private Transform minPointer;

    private Player player;
    private CastSkill tankCastSkill;
    private Movable movable;

    // Use this for initialization
    void Start()
    {
        player = transform.GetComponent<Player>();
        tankCastSkill = transform.GetComponent<CastSkill>();
        movable = transform.GetComponent<Movable>();
        firePointer = transform.FindChild("body/Direction/FirePointer");
        pointerRenderer = firePointer.GetComponent<SpriteRenderer>();
        normalSprite = pointerRenderer.sprite;
        fireTips = transform.FindChild("body/Direction");
        maxPointer = transform.FindChild("body/Direction/Max");
        minPointer = transform.FindChild("body/Direction/Min");
        if (player != null && !player.IsMainRole())
        {
            fireTips.gameObject.SetActive(false);
        }
        // Once the loader yields, the loaded sprite overwrites any limitSprite already set on the
        // component.
        StartCoroutine(loadLimitPointerSprite());
    }

    private IEnumerator loadLimitPointerSprite()
    {
        string spriteName = "Art/Effect/Images/FirePointerMAX.png";
        ResourceLoader res = new ResourceLoader(spriteName, typeof(Sprite));
        yield return res;
        limitSprite = res.resource as Sprite;
    }

    // Update is called once per frame
    void Update()
    {
        refreshGunAngle();
    }

    private void refreshGunAngle()
    {
        // Other players' pointers are never updated; their tips were hidden in Start.
        if (player != null && !player.IsMainRole())
        {
            return;
        }

        if (tankCastSkill == null)
        {
            return;
        }

        if (tankCastSkill.angleState != 0)
        {
            // The limit sprite shows only while turning toward a bound that is already reached: a
            // positive angleState at MaxGunAngle or a negative one at minGunAngle. A zero state or
            // turning away keeps the normal sprite.
            if (((tankCastSkill.angleState > 0) && (tankCastSkill.gunAngle >= tankCastSkill.MaxGunAngle)) ||
                ((tankCastSkill.angleState < 0) && (tankCastSkill.gunAngle <= tankCastSkill.minGunAngle)))
            {
                pointerRenderer.sprite = limitSprite;
                // In guide mode only the upper bound fires the guide event, and it fires every
                // frame while the gun is held there.
                if (RoomManager.instance.isGuideMode() && (tankCastSkill.gunAngle >= tankCastSkill.MaxGunAngle))
                {
                    GuideSectionManager.instance.fireOutGuideEvent("guide_event_angle_limit");
                }
            }
            else
            {
                pointerRenderer.sprite = normalSprite;
            }
        }
        else
        {
            pointerRenderer.sprite = normalSprite;
        }

        Vector3 ea = new Vector3();
        ea.x = 0;
        ea.y = 0;

        float angle = movable.horizonalAngle + tankCastSkill.gunAngle;
        // A backward-facing tank mirrors the angle: hull 10 and gun 30 give 40 facing forward, or
        // 140 facing backward.
        ea.z = movable.IsMoveForward() ? angle : 180 - angle;
        firePointer.rotation = Quaternion.Euler(ea);
    }

    public void initGunAnglePointer()
    {
        if (tankCastSkill == null)
        {
            return;
        }

        Vector3 ea = new Vector3();
        ea.x = 0;
        ea.y = 0;
        
        float angle = movable.horizonalAngle + tankCastSkill.MaxGunAngle;
        ea.z = movable.IsMoveForward() ? angle : 180 - angle;
        maxPointer.rotation = Quaternion.Euler(ea);


        angle = movable.horizonalAngle + tankCastSkill.minGunAngle;
        ea.z = movable.IsMoveForward() ? angle : 180 - angle;
        minPointer.rotation = Quaternion.Euler(ea);
    }
}
