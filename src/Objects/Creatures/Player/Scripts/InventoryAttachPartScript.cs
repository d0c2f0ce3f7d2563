/*
 * Drives the attachment step of the inventory. The part chosen on the item ring is shown over the
 * creature's part spots, moved between them with the stick and eased into place. Confirming on a
 * spot it fits either hands over to ability placement, for parts with a special ability, or
 * attaches the part at once. The replaced part then goes back into the inventory if RoomForItem
 * allows, or is dropped. RoomForItem2 holds the capacity rules shared with pick-up.
 */
using UnityEngine;
using Assets;

public class InventoryAttachPartScript : InventoryStatsScript
{
    protected GameObject selectedPartEmblem;
    /// <summary>
    /// SmoothDamp velocity for each axis, kept between frames.
    /// </summary>
    protected Vector3 toAttachV;
    /// <summary>
    /// Limit on distinct part names; ReCheckDifferentItems also sizes its count array with it.
    /// </summary>
    public int maxItemsInInv = 8;

    /// <summary>
    /// Builds the spots for the part being attached and snaps the part to the current target
    /// position. Each spot is textured as selected, free or unavailable according to FitsOn.
    /// </summary>
    override protected void CreateAttachmentGUI()
    {
        inventoryGraphicScript.SetTitle("Pick part slot");
        inventoryGraphicScript.SetDescription("Choose where you want\nto attach the part.");
        BodyPartScript bpScript = differentItems[itemtoAttach].GetComponent<BodyPartScript>();
        CreatePartSpots(bpScript);
        differentItems[itemtoAttach].transform.position = toAttachTargetPos;
        for (int i = 0; i < partGUIObjects.Length; i++)
        {
            if (bpScript.FitsOn(creature.partSpots[i].type))
            {
                if (i == partSpotSelected)
                {
                    partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].selectedTex;
                }
                else
                {
                    partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].tex;
                }
            }
            else
            {
                partGUIObjects[i].renderer.material.mainTexture = creature.partSpots[i].notAvailableTex;
            }
        }

    }

    override protected void HandleAttachmentGUI()
    {
        SelectPartSpot();
        // The part's target is the selected spot moved 0.5 along negative z; SelectPartSpot eases
        // toward it.
        toAttachTargetPos = partGUIObjects[partSpotSelected].transform.position + new Vector3(0, 0, -0.5f);

        if (ctrl.GetNewButtonBypass(Button.jump) || ctrl.GetNewButtonBypass(Button.attack))
        {
            if (partSpotSelected != -1)
            {
                BodyPartScript bp = differentItems[itemtoAttach].GetComponent<BodyPartScript>();
                if (ctrl.GetNewButtonBypass(Button.jump) || ctrl.GetNewButtonBypass(Button.attack))
                {
                    if (bp.FitsOn(creature.partSpots[partSpotSelected].type))
                    {
                        // Special-ability parts need a slot, so they go through ABILITYPLACEMENT.
                        // Other parts attach with SASlot -1, the same value that marks an ability
                        // as unslotted.
                        if (bp.GetAbility() != null && bp.GetAbility().specialAbility) //set ability
                        {
                            SetState(InventoryNaviScript.State.ABILITYPLACEMENT);

                        }
                        else
                        {
                            AttachPart(bp, -1);
                        }
                    }
                    else
                    {
                        GameHandler.Instance.PlayClip(Clip.ERROR);
                    }
                    return;
                }
            }
        } else if (ctrl.GetNewButtonBypass(Button.specialAbility))
        {
            // Cancel: removes the spots and emblem and returns to the item ring.
            foreach (GameObject obj in partGUIObjects)
            {
                Destroy(obj);
            }
            if (selectedPartEmblem != null) Destroy(selectedPartEmblem);
            SetState(InventoryNaviScript.State.INVENTORY);
        }
    }

    /// <summary>
    /// Order matters here. The old part is read from the spot before Attach replaces it, and items
    /// are regrouped before RoomForItem so the attached part's entry is already gone. Example: with
    /// 8 distinct names, attaching the last part of one kind frees a name, so the old part fits.
    /// putBackExemption lets the check pass outside STANDBY; without room, the old part is dropped.
    /// </summary>
    protected void AttachPart(BodyPartScript bp, int SASlot)
    {
        GameHandler.Instance.PlayClip(Clip.ATTACH);
        differentItems[itemtoAttach].GetComponent<BodyPartScript>().ResetScale();
        ArrayUtilities.RemoveFromGameObjectArray(differentItems[itemtoAttach], ref items); // remove item w handled
        BodyPartScript oldBodyPart = creature.partSpots[partSpotSelected].part.GetComponent<BodyPartScript>();

        ReCheckDifferentItems();

        bp.Attach(creature, partSpotSelected, SASlot); // take the part away, properly destroying the old one
        if (RoomForItem(oldBodyPart.name, true))
        {
            AddMe(oldBodyPart);
        }
        else
        {
            oldBodyPart.SetState(BodyPartState.drop);
        }
        if (selectedPartEmblem != null) Destroy(selectedPartEmblem);
        goStandbyNextFrame = true;
    }

    /// <summary>
    /// Stores a part. It is empty here; InventoryAbilityScript gives it a body.
    /// </summary>
    virtual public void AddMe(BodyPartScript bp)
    {

    }

    public bool RoomForItem(string name, bool putBackExemption)
    {
        return RoomForItem2(name, putBackExemption);
    }

    /// <summary>
    /// Without putBackExemption, there is room only in STANDBY. A name already held has room while
    /// its count is under 8, whatever else is stored. A new name needs fewer than maxItemsInInv
    /// distinct names.
    /// </summary>
    public bool RoomForItem2(string name, bool putBackExemption)
    {
        if (!putBackExemption && state != InventoryNaviScript.State.STANDBY)
        {
            return false;
        }

        bool partFound = false;
        for (int i = 0; i < differentItems.Length; i++)
        {
            if (name == differentItems[i].name)
            {
                partFound = true;
                if (differentItemsAmount[i] < 8)
                {
                    return true;
                }
                return false;
            }
        }

        if (!partFound && differentItems.Length < maxItemsInInv)
        {
            return true;
        }
        return false;
    }

    virtual public void ReCheckDifferentItems()
    {

    }

    /// <summary>
    /// Uses the same edge trigger as the other screens but with no dead zone: any nonzero axis
    /// counts if that axis was zero last frame. The part then eases toward toAttachTargetPos with a
    /// smooth time of 0.06 on each axis.
    /// </summary>
    void SelectPartSpot()
    {
        if (preInput.x == 0)
        {
            if (input.x > 0)
            {
                MoveItem(MainDirection.RIGHT);
            }
            else if (input.x < 0)
            {
                MoveItem(MainDirection.LEFT);
            }
        }
        if (preInput.y == 0)
        {
            if (input.y > 0)
            {
                MoveItem(MainDirection.UP);
            }
            else if (input.y < 0)
            {
                MoveItem(MainDirection.DOWN);
            }
        }

        Vector3 tmp = differentItems[itemtoAttach].transform.position;
        if (tmp != toAttachTargetPos)
        {
            tmp.x = Mathf.SmoothDamp(tmp.x, toAttachTargetPos.x, ref toAttachV.x, 0.06f);
            tmp.y = Mathf.SmoothDamp(tmp.y, toAttachTargetPos.y, ref toAttachV.y, 0.06f);
            tmp.z = Mathf.SmoothDamp(tmp.z, toAttachTargetPos.z, ref toAttachV.z, 0.06f);
            differentItems[itemtoAttach].transform.position = tmp;
        }
    }
}
