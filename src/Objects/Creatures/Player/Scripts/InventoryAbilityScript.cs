/*
 * Makes the creature's inventory. While idle, it draws in nearby pick-ups and body parts through a
 * trigger, stores parts far off-screen in items, and groups them by name into differentItems with
 * counts. When opened, it arranges the distinct parts on a ring turned by rot, selects the one
 * nearest the top, and sends the chosen menu action to the attachment, break-into-bits, abilities
 * or stats states. Closing parks every part again and tears down the GUI objects but keeps the
 * graphic for reuse. It also saves collected parts and refuses to open during matches.
 */
using UnityEngine;
using Assets;

public class InventoryAbilityScript : InventoryBreakIntoBitsScript
{
    public float startInvAfter;
    public GameObject inventoryGraphicPrefab;
    GameObject selector;
    public GameObject partNumPrefab;
    public GameObject fullIndicatorPrefab;
    GameObject fillIndicator;
    /// <summary>
    /// One number badge per distinct item, with null where the count is 1. It starts empty so
    /// DestroyAllPartNumIndicators can run before any GUI exists.
    /// </summary>
    PartNumIndicatorScript[] partNumIndicators = new PartNumIndicatorScript[0];

    public float dropHoriSpeed = 8.0f;

    override protected void DestroyAllPartNumIndicators()
    {
        foreach (PartNumIndicatorScript partNumIndicator in partNumIndicators)
        {
            if (partNumIndicator != null) Destroy(partNumIndicator.gameObject);
        }
    }

    /// <summary>
    /// Collects items only in STANDBY. Non-part pick-ups float toward motion.tf. Body parts float
    /// toward this object only if RoomForItem accepts their name; otherwise a single "full"
    /// indicator is shown. Objects already floating, or not pickable, are ignored so each one is
    /// claimed once.
    /// </summary>
    void OnTriggerStay(Collider c)
    {
        if (state != InventoryNaviScript.State.STANDBY) return;

        WorldBodyPartScript wb = c.gameObject.GetComponent<WorldBodyPartScript>();
        if (!wb)
        {
            PickUpScript pu = c.gameObject.GetComponent<PickUpScript>();
            if (!pu || !pu.canPickUp || pu.floatyPickUp != null) return;
            pu.SetFloatyPickUp(motion.tf);
        }
        else
        {
            if (!wb.canPickUp || wb.floatyPickUp != null) return; // if prop is already picked up, ignore
            if (RoomForItem(c.gameObject.GetComponent<WorldBodyPartScript>().bpScript.name, false))
            {
                wb.SetFloatyPickUp(transform);
                wb.SetVelocity(Vector2.zero);
            } else if (fillIndicator == null)
            {
                fillIndicator = (GameObject)Instantiate(fullIndicatorPrefab, motion.tf.position, Quaternion.identity);
                fillIndicator.transform.parent = motion.tf;
                fillIndicator.GetComponent<IndicatorScript>().text.text = fillIndicator.GetComponent<IndicatorScript>().textShadow.text = "Inventory full!";
            }
        }
    }

    /// <summary>
    /// Entry for parts picked up in the world: plays the pick-up sound, then stores the part.
    /// </summary>
    public void AddMe(WorldBodyPartScript wbp)
    {
        // Play clip
        GameHandler.Instance.PlayClip(Clip.PICKUP, true);
        AddMe(wbp.bpScript);
    }

    /// <summary>
    /// Stores a part: puts it in inventory state with the creature's main material and moves it to
    /// the inventory layer. It is then parked at y = 1000000, out of sight, and the items are
    /// regrouped.
    /// </summary>
    override public void AddMe(BodyPartScript bp)
    {
        bp.SetState(BodyPartState.inventory);
        bp.SetMaterial(creature.GetMainPartMat());
        SetToInventoryLayer(bp.transform);
        bp.transform.position = new Vector3(0, 1000000, 0);
        ArrayUtilities.AddToGameObjectArray(bp.gameObject, ref items);
        ReCheckDifferentItems();
    }

    /// <summary>
    /// Opens the menu. Input is closed, and the graphic is created only on first use, because
    /// DestroyGUI keeps it and only sets it to STANDBY.
    /// </summary>
    override protected void CreateInventoryGUI()
    {
        ctrl.CloseInput();
        isBeingUsed = true;

        if (inventoryGraphicScript == null)//create if doesnt exist
        {
            inventoryGraphicScript = ((GameObject)Instantiate(inventoryGraphicPrefab, transform.position + inventoryGraphicPrefab.transform.localPosition,
                                                      inventoryGraphicPrefab.transform.localRotation)).GetComponent<InventoryGraphicScript>();
            inventoryGraphicScript.transform.parent = transform;
            SetToInventoryLayer(inventoryGraphicScript.transform);
        }

        SetupPartRotation();

        // Create actions GUI
        InvActionLayout();
    }

    /// <summary>
    /// Each frame in item-picking mode (actionSelected 0), the n distinct parts are placed evenly
    /// on a circle of radius around the owner, at angle 90 + spacing * i + rot. The first part
    /// within half a spacing of 90° (the top) becomes itemSelected; it grows toward scale 3.7 at 7
    /// per second and drives the texts and emblem, while the others snap to 2.54. Example: 4 parts
    /// give a spacing of 90, and with rot = 10 part 0 sits at 100°, 10° off, which is under 45, so
    /// it is selected.
    /// </summary>
    override protected void HandleInventoryGUI()
    {
        if (differentItems.Length > 0 && actionSelected == 0) // if inventory is not empty and selecting item GUI
        {
            // create box part spots
            float spacing = 360f / differentItems.Length;
            float targetPos = 90;
            RotInventory();
            itemSelected = -1;
            for (int i = 0; i < differentItems.Length; i++)
            {
                float pos = 90 + spacing * i + rot;
                if (itemSelected == -1) //search for selected item
                {
                    float abs = Mathf.Abs(Mathf.DeltaAngle(targetPos, pos));
                    if (abs <= spacing * 0.5f)
                    {
                        // enlarge selected body part gradually
                        if (differentItems[i].transform.localScale.x < 3.7f)
                        {
                            differentItems[i].transform.localScale += Vector3.one * Time.deltaTime * 7;
                        }
                        if (differentItems[i].transform.localScale.x > 3.7f)
                        {
                            differentItems[i].transform.localScale = Vector3.one * 3.7f;
                        }
                        itemSelected = i;
                        BodyPartScript bp = differentItems[itemSelected].GetComponent<BodyPartScript>();
                        // draw ability description
                        if (actionSelected == 0)
                        {
                            inventoryGraphicScript.SetTitle(GameHandler.Instance.partDescriptionData.names[bp.index]);
                            inventoryGraphicScript.SetDescription(bp.GetAbilityDescription());
                            inventoryGraphicScript.SetDescription2(GameHandler.Instance.partDescriptionData.descriptions[bp.index]);
                        }

                        // The emblem is destroyed and recreated every frame for the selected part,
                        // so it follows any change of selection.
                        if (selectedPartEmblem != null) Destroy(selectedPartEmblem);
                        if (bp.GetAbility() != null)
                        {
                            selectedPartEmblem = CreateEmblemOn(differentItems[itemSelected].transform, new Vector3(0.2f, 0.1f, -0.2f), 0.34f, bp.GetAbility().ability3DGraphic);
                        }
                    } else differentItems[i].transform.localScale = Vector3.one * 2.54f;
                }
                else
                {
                    differentItems[i].transform.localScale = Vector3.one * 2.54f;
                }

                Vector3 v = Vector2.zero;
                v.x = Mathf.Cos(pos * Mathf.Deg2Rad) * radius;
                v.y = Mathf.Sin(pos * Mathf.Deg2Rad) * radius;
                v.z = distanceGUI;
                differentItems[i].transform.position = owner.transform.position + v;
            }
        }
        // Removes the emblem when no part on the ring sits at the top.
        if (itemSelected == -1 && selectedPartEmblem != null) Destroy(selectedPartEmblem);

        if (ctrl.GetNewButtonBypass(Button.jump) || ctrl.GetNewButtonBypass(Button.attack))
        {
            DoInvAction();
        }
    }

    /// <summary>
    /// Acts on the highlighted menu entry. ATTACH needs a selected part and remembers it in
    /// itemtoAttach before switching state. Break-into-bits is refused in the tutorial or with an
    /// empty inventory. RETURN only sets goStandbyNextFrame, so closing happens on a later frame
    /// rather than inside this handler.
    /// </summary>
    void DoInvAction()
    {
        InventoryNaviScript.InventoryAction selAct = (InventoryNaviScript.InventoryAction)actionSelected;

        switch (selAct)
        {
            case InventoryNaviScript.InventoryAction.ATTACH:

                if (itemSelected == -1 || differentItems.Length == 0)
                {
                    GameHandler.Instance.PlayClip(Clip.ERROR);
                }
                else
                {
                    HideParts();
                    itemtoAttach = itemSelected;
                    SetState(InventoryNaviScript.State.ATTACHMENT);
                }
                break;
            case InventoryNaviScript.InventoryAction.BREAKINTOBITS:
                if (IsTutorial() || differentItems.Length == 0)
                {
                    GameHandler.Instance.PlayClip(Clip.ERROR);
                }
                else
                {
                    SetState(InventoryNaviScript.State.BREAKINTOBITS);
                }
                break;
            case InventoryNaviScript.InventoryAction.ABILITIES:
                HideParts();
                SetState(InventoryNaviScript.State.ABILITIES);
                break;
            case InventoryNaviScript.InventoryAction.STATS:
                HideParts();
                SetState(InventoryNaviScript.State.STATS);
                break;
            case InventoryNaviScript.InventoryAction.RETURN:
                goStandbyNextFrame = true;
                break;
        }
    }

    /// <summary>
    /// In the INVENTORY state, steps itemSelected by one on each new horizontal press and wraps it
    /// at the ends. preInput is stored on every call for the edge test.
    /// </summary>
    void Aim()
    {
        Vector2 v = ctrl.GetMoveAxisBypass();

        if (state == InventoryNaviScript.State.INVENTORY)
        {
            if (preInput.x == 0)
            {
                if (v.x > 0)
                {
                    itemSelected++;
                }
                else if (v.x < 0)
                {
                    itemSelected--;
                }
            }

            if (itemSelected > differentItems.Length)
            {
                itemSelected = 0;
            }
            else if (itemSelected < 0)
            {
                itemSelected = differentItems.Length;
            }
        }

        preInput = v;
    }

    /// <summary>
    /// Groups items by GameObject name, keeping the first object of each name in differentItems and
    /// its count at the same index in differentItemsAmount. Example: items Arm, Leg, Arm gives
    /// differentItems Arm, Leg with counts 2, 1. The count array has maxItemsInInv entries, and
    /// RoomForItem2 keeps the number of distinct names within that.
    /// </summary>
    override public void ReCheckDifferentItems()
    {
        differentItems = new GameObject[0];
        differentItemsAmount = new byte[maxItemsInInv];
        for (int i = 0; i < items.Length; i++)
        {
            bool foundSame = false;
            for (int j = 0; j < differentItems.Length; j++)
            {
                if (items[i].name == differentItems[j].name)
                {
                    differentItemsAmount[j]++;
                    foundSame = true;
                    break;
                }
            }
            if (!foundSame)
            {
                int k = ArrayUtilities.AddToGameObjectArray(items[i], ref differentItems);
                differentItemsAmount[k] = 1;
            }
        }

        // Badges are rebuilt only outside STANDBY, so parts picked up while idle create no badges.
        if (state != InventoryNaviScript.State.STANDBY)
        {
            SetNums();
        }
    }

    /// <summary>
    /// Replaces all badges. Each distinct part with a count above 1 gets a badge showing the count,
    /// parented at its centre, and the badge turns yellow at 8, the per-name limit in RoomForItem2.
    /// </summary>
    void SetNums()
    {
        DestroyAllPartNumIndicators();
        partNumIndicators = new PartNumIndicatorScript[differentItems.Length];
        for (int i = 0; i < partNumIndicators.Length; i++)
        {
            if (differentItemsAmount[i] > 1)
            {
                partNumIndicators[i] = ((GameObject)Instantiate(partNumPrefab)).GetComponent<PartNumIndicatorScript>();
                partNumIndicators[i].transform.parent = differentItems[i].transform;
                partNumIndicators[i].transform.localPosition = Vector3.zero;
                partNumIndicators[i].SetText(differentItemsAmount[i].ToString());
                if (differentItemsAmount[i] == 8) partNumIndicators[i].SetYellow();
                SetToInventoryLayer(partNumIndicators[i].transform);
            }
        }
    }

    /// <summary>
    /// Adds each not-yet-saved item to the stored collection with amount 1 and flags it isSaved, so
    /// a second call does not count the same part twice. The collection is written once, at the
    /// end.
    /// </summary>
    public void SaveParts()
    {
        PartCollection collection = SaveScript.LoadCollection();

        // Save body parts that have been collected: name&amount
        foreach (GameObject item in items)
        {
            BodyPartScript itemScript = item.GetComponent<BodyPartScript>();
            if (!itemScript.isSaved)
            {
                SaveScript.AddPartToCollection(item.name, 1, ref collection);
                itemScript.isSaved = true;
            }
        }
        SaveScript.SaveCollection(collection);
    }

    // Destroy all parts on purpose: start new game or start tournament
    public void Empty()
    {
        foreach (GameObject item in items)
        {
            Destroy(item);
        }

        differentItems = new GameObject[0];
        items = new GameObject[0];
    }

    /// <summary>
    /// Closes the menu view. Every stored part is unparented, parked at y = 1000000 and rescaled,
    /// and the temporary GUI objects are destroyed. The inventory graphic is only set to STANDBY,
    /// so CreateInventoryGUI can reuse it.
    /// </summary>
    override protected void DestroyGUI()
    {
        if (inventoryGraphicScript) inventoryGraphicScript.SetState(InventoryNaviScript.State.STANDBY);

        // Renew items status
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null) {
                items[i].transform.parent = null;
                items[i].transform.position = new Vector3(0, 1000000, 0);
                items[i].GetComponent<BodyPartScript>().ResetScale();
            }
        }
        DestroyAllPartNumIndicators();
        CleanUpContextGUI();
        if (selectedPartEmblem != null) Destroy(selectedPartEmblem);
        if (abilityObjectToPlace != null) Destroy(abilityObjectToPlace);
        partGUIObjects = new GameObject[0];
    }

    /// <summary>
    /// Registers this script as the creature's inventory after the base attachment has run.
    /// </summary>
    override public void AttachTo(GameObject _owner, int SASlot)
    {
        base.AttachTo(_owner, SASlot);
        creature.inventory = this;
    }

    override public void AttachedInit(GameObject _owner)
    {
        base.AttachedInit(_owner);
        creature.inventory = this;
    }

    // Override base ability to set state
    override public void StopAbility()
    {
        SetState(InventoryNaviScript.State.STANDBY);
        base.StopAbility();
    }

    /// <summary>
    /// Blocks opening in battle and tournament matches, and in adventure while the level is in its
    /// fight stage; otherwise the base rules decide.
    /// </summary>
    override public bool MeetsRequirements()
    {
        // Prevent opening inventory during match
        if (GameHandler.Instance.GetGameState() == GameState.BATTLE_MATCH || GameHandler.Instance.GetGameState() == GameState.TOURNAMENT_MATCH ||
            (GameHandler.Instance.GetGameState() == GameState.ADVENTURE && GameHandler.Instance.levelProgress == GameHandler.LevelProgressState.FIGHT))
        {
            return false;
        }

        return base.MeetsRequirements();
    }
}
