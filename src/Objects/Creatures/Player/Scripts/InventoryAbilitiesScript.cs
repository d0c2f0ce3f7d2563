/*
 * Runs the swap-abilities screen of the inventory. The creature's four special-ability slots are
 * laid out as a cross, and abilities that sit in no slot fill a two-by-four spare grid beside
 * them. The player picks a slot, then picks a second slot or a spare, and the two are exchanged
 * through each ability's SASlotNum and creature.SASlots. After every swap, CheckAbilities rebuilds
 * the spare list and all emblems from those values, so the GUI is never edited piece by piece.
 * Cursor state lives in inSpareAbilities, SASlotSelected, selectX and selectY, and a spare is
 * always indexed as selectX + 2 * selectY.
 */
using UnityEngine;
using System.Xml.Serialization;

public class InventoryAbilitiesScript : InventoryPlaceAbilityScript
{
    /// <summary>
    /// Holds up to eight special abilities that sit in no slot, packed from index 0 in the order of
    /// creature.abilities. Index x + 2 * y matches grid cell (x, y).
    /// </summary>
    BaseAbility[] spareAbilities;
    /// <summary>
    /// True between the first and second pick; only then can the cursor move into the spare grid.
    /// </summary>
    bool abilitySwapping;
    /// <summary>
    /// Slot chosen by the first pick. Both swap methods use it as one side, and Swap returns the
    /// cursor to it afterwards.
    /// </summary>
    int slotToSwap;
    bool inSpareAbilities; // false if picking abilities slot, else for spare
    int selectX;
    int selectY;

    public GameObject swapArrowPrefab;
    /// <summary>
    /// Marker left where the first pick was made; it is destroyed on a swap or when leaving the
    /// screen.
    /// </summary>
    GameObject swapArrow;
    /// <summary>
    /// Origin of the spare emblem grid, relative to the inventory graphic.
    /// </summary>
    Vector3 basePos;

    /// <summary>
    /// Entry point of the screen: rebuilds the layout, then puts the cursor on the centre slot 0 in
    /// slot mode and shows that slot's ability text, or empty text if the slot is free.
    /// </summary>
    override protected void CreateAbilitiesGUI()
    {
        CheckAbilities();

        inSpareAbilities = false;
        SASlotSelected = 0;
        inventoryGraphicScript.SetArrow(ArrowTarget());
        inventoryGraphicScript.SetTitle("Swap Abilities");
        inventoryGraphicScript.SetDescription("Pick an ability slot to swap.");

        // Set default ability description w/ title higher
        if (creature.SASlots[SASlotSelected] == null)
        {
            inventoryGraphicScript.SetDescription2(string.Empty);
        } else
        {
            inventoryGraphicScript.SetDescription2(creature.SASlots[SASlotSelected].description);
        }
    }

    /// <summary>
    /// Rebuilds the spare list and all slot and spare GUI objects from the creature's current
    /// state, and resets the grid cursor and swap mode. It must run again after any change to
    /// SASlots or SASlotNum, because the spare array is refilled rather than edited.
    /// </summary>
    void CheckAbilities()
    {
        spareAbilities = new BaseAbility[8];
        spareAbilitiesEmblems = new Transform[2, 4];
        selectX = 0;
        selectY = 0;

        // Get spare abilities
        int j = 0;
        for (int i = 0; i < creature.abilities.Count; i++)
        {
            // An SASlotNum of -1 marks an ability that is in no slot. Collection stops at eight so
            // the 2 by 4 grid cannot overflow.
            if (creature.Ability(i).specialAbility && creature.Ability(i).SASlotNum == -1)
            {
                spareAbilities[j] = creature.Ability(i);
                j++;

                if (j >= spareAbilities.Length) break;
            }
        }

        // Create body part spots
        const float gridDist = 1.2f; // distance between parts in the grid
        float angleOffs = 0;
        Vector3 specialPos = new Vector3();
        specialPos.z = distanceGUI;
        partGUIObjects = new GameObject[4];
        for (int i = 0; i < partGUIObjects.Length; i++)
        {
            // Creates one GUI object per slot 0..3, copied from the creature's part spot, turned
            // 180° about Y and parented here.
            partGUIObjects[i] = (GameObject)Instantiate(creature.partSpots[i].GUIObject, owner.transform.position, Quaternion.Euler(0, 180, 0));
            partGUIObjects[i].transform.parent = transform;
            // Slot 0 is the centre of the cross, set 0.01 lower in z than the outer slots, which
            // sit at distanceGUI.
            if (i == 0) partGUIObjects[i].transform.localPosition = new Vector3(0, 0, distanceGUI - 0.01f);
            partGUIObjects[i].renderer.material.mainTexture = abilityPlaces[i];
            SetToInventoryLayer(partGUIObjects[i].transform);
            // Set special
            if (i == 1) angleOffs = 90;
            else if (i == 2) angleOffs = 0;
            else if (i == 3) angleOffs = 270;
            // Outer slots go on a circle of radius gridDist: slot 1 at 90° (above), 2 at 0°
            // (right), 3 at 270° (below). For example, slot 1 gets x = cos 90° * 1.2 ≈ 0 and y =
            // sin 90° * 1.2 = 1.2. MoveAbilitiesSelect's directions follow this cross.
            if (i != 0)
            {
                specialPos.x = Mathf.Cos(angleOffs * Mathf.Deg2Rad) * gridDist;
                specialPos.y = Mathf.Sin(angleOffs * Mathf.Deg2Rad) * gridDist;
                partGUIObjects[i].transform.localPosition = specialPos;
            }

            // Only occupied slots get an emblem of their ability.
            if (creature.SASlots[i])
            {
                CreateEmblemOn(partGUIObjects[i].transform, Vector3.zero, 0.7f, creature.SASlots[i].ability3DGraphic);
            }
        }

        // Create extra abilities grid
        basePos = new Vector3(1.6f, 1, 0.7f);

        // Walks the grid row by row, two cells per row, so cell (x, y) shows spareAbilities[x + 2
        // * y]. Each row steps 0.35 back and each column 0.525 right. Spares are packed from the
        // start, so the first empty entry marks the end of the filled cells.
        j = 0;
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                if (spareAbilities[j])
                {
                    spareAbilitiesEmblems[x, y] = CreateEmblemOn(inventoryGraphicScript.transform, basePos + Vector3.back * 0.35f * y + Vector3.right * 0.35f * x * 1.5f, 0.6f,
                        spareAbilities[j].ability3DGraphic).transform;
                    j++;
                } else
                {
                    break;
                }
            }
        }

        // Clearing this here also ends swap mode whenever Swap rebuilds the layout.
        abilitySwapping = false;
    }

    /// <summary>
    /// World position for the cursor arrow, placed 0.5 left of the current target. In the grid,
    /// columns are 1.2 apart and rows 0.85 apart from abilityGrid; otherwise it uses the selected
    /// slot's GUI object, pulled 0.2 back.
    /// </summary>
    Vector3 ArrowTarget()
    {
        if (inSpareAbilities)
        {
            return inventoryGraphicScript.abilityGrid.position + Vector3.right * selectX * 1.2f + Vector3.down * selectY * 0.85f + Vector3.left * 0.5f + Vector3.back * 0.1f;
        } else
        {
            return partGUIObjects[SASlotSelected].transform.position + Vector3.back * 0.2f + Vector3.left * 0.5f;
        }
    }

    /// <summary>
    /// Moves the cursor one step across the cross of slots (0 centre, 1 up, 2 right, 3 down) or
    /// across the spare grid, then refreshes the lower description. Right from any slot lands on
    /// slot 2, and a second right from slot 2 during a swap enters the grid at (0, 0). Left from
    /// the grid's first column returns to slot 2. Grid moves are clamped to 2 by 4 cells.
    /// </summary>
    void MoveAbilitiesSelect(MainDirection dir)
    {
        if (inSpareAbilities)
        {
            if (dir == MainDirection.LEFT)
            {
                selectX--;
                if (selectX < 0)
                {
                    inSpareAbilities = false;
                    SASlotSelected = 2;
                }
            } else if (dir == MainDirection.RIGHT)
            {
                selectX++;
                if (selectX > 1) selectX = 1;
            }

            if (dir == MainDirection.UP)
            {
                selectY--;
                if (selectY < 0) selectY = 0;
            }
            else if (dir == MainDirection.DOWN)
            {
                selectY++;
                if (selectY > 3) selectY = 3;
            }
        }
        else
        {
            if (dir == MainDirection.RIGHT)
            {
                if (SASlotSelected == 2 && abilitySwapping)
                {
                    inSpareAbilities = true;
                    selectX = 0;
                    selectY = 0;
                }
                SASlotSelected = 2;
            }
            else if (dir == MainDirection.LEFT)
            {
                // Left leads back to the centre only from slot 2; from the other slots it does
                // nothing.
                if (SASlotSelected == 2) SASlotSelected = 0;
            }
            else if (dir == MainDirection.UP)
            {
                // Up from the bottom slot returns to the centre; from any other slot it lands on
                // slot 1.
                if (SASlotSelected == 3) SASlotSelected = 0;
                else SASlotSelected = 1;
            }
            else if (dir == MainDirection.DOWN)
            {
                // Down from the top slot returns to the centre; from any other slot it lands on
                // slot 3.
                if (SASlotSelected == 1) SASlotSelected = 0;
                else SASlotSelected = 3;
            }
        }
        // The sound plays on every call, even when the move hits an edge and nothing changes.
        GameHandler.Instance.PlayClip(Clip.SELECT);

        // Set description
        if (inSpareAbilities)
        {
            // For example, grid cell (1, 2) reads spareAbilities[5]; an empty cell clears the
            // text.
            if (spareAbilities[selectX + 2 * selectY] == null)
            {
                inventoryGraphicScript.SetDescription2(string.Empty);
            }
            else
            {
                inventoryGraphicScript.SetDescription2(spareAbilities[selectX + 2 * selectY].description);
            }
        }
        else
        {
            if (creature.SASlots[SASlotSelected] == null)
            {
                inventoryGraphicScript.SetDescription2(string.Empty);
            }
            else
            {
                inventoryGraphicScript.SetDescription2(creature.SASlots[SASlotSelected].description);
            }
        }
    }

    /// <summary>
    /// Turns stick input into single steps. A move fires only when that axis was at rest last frame
    /// (preInput == 0) and now passes the 0.3 dead zone, so holding the stick moves once. The arrow
    /// target is refreshed every frame, even without a move.
    /// </summary>
    void HandleArrow()
    {
        // Check input
        if (preInput.x == 0)
        {
            if (input.x > 0.3f)
            {
                MoveAbilitiesSelect(MainDirection.RIGHT);
            }
            else if (input.x < -0.3f)
            {
                MoveAbilitiesSelect(MainDirection.LEFT);
            }
        }

        if (preInput.y == 0)
        {
            if (input.y > 0.3f)
            {
                MoveAbilitiesSelect(MainDirection.UP);
            }
            else if (input.y < -0.3f)
            {
                MoveAbilitiesSelect(MainDirection.DOWN);
            }
        }

        inventoryGraphicScript.SetArrowTarget(ArrowTarget());
    }

    override protected void HandleAbilitiesGUI()
    {
        HandleArrow();

        // Check button button
        if (ctrl.GetNewButtonBypass(Button.attack) || ctrl.GetNewButtonBypass(Button.jump))
        {
            // The second pick is refused with an error sound when the target is an empty spare
            // cell, or when both chosen slots are empty, since then there is nothing to move.
            if (abilitySwapping)
            {
                if ((inSpareAbilities && spareAbilities[selectX + 2 * selectY] == null) ||
                    (!inSpareAbilities && creature.SASlots[slotToSwap] == null && creature.SASlots[SASlotSelected] == null))
                {
                    GameHandler.Instance.PlayClip(Clip.ERROR);
                }
                else
                {
                    Swap();
                    inventoryGraphicScript.SetDescription("Pick an ability slot to swap.");
                }
            } else
            {
                // First pick: remember the slot and leave a marker at the arrow's position, offset
                // 0.1 along z.
                slotToSwap = SASlotSelected;
                abilitySwapping = true;
                swapArrow = (GameObject)Instantiate(swapArrowPrefab, inventoryGraphicScript.arrow.transform.position + Vector3.forward * 0.1f, swapArrowPrefab.transform.localRotation);
                swapArrow.transform.parent = inventoryGraphicScript.transform;
                inventoryGraphicScript.SetDescription("now pick an ability slot to swap\nit with. You can also pick\none from your spare abilties.");
            }
        }

        // Check specialAbility button - go back to inventory
        if (ctrl.GetNewButtonBypass(Button.specialAbility))
        {
            // The back button leaves the screen and destroys the objects CheckAbilities made.
            // Emblems are null-checked because empty grid cells hold none.
            if (swapArrow) Destroy(swapArrow);

            foreach (GameObject obj in partGUIObjects)
            {
                Destroy(obj);
            }

            foreach (Transform emblem in spareAbilitiesEmblems)
            {
                if (emblem) Destroy(emblem.gameObject);
            }
            SetState(InventoryNaviScript.State.INVENTORY);
        }
    }

    /// <summary>
    /// Performs the exchange, then rebuilds the layout with CheckAbilities so the spare list and
    /// emblems reflect the new SASlotNum values; this also clears swap mode. The cursor then
    /// returns to the first-picked slot in slot mode.
    /// </summary>
    void Swap()
    {
        if (inSpareAbilities)
        {
            SwapWithSpare(selectX + 2 * selectY);
        }
        else
        {
            SwapWithSA(SASlotSelected);
        }
        GameHandler.Instance.PlayClip(Clip.ATTACH);

        // Clean up old ability and create new one
        CleanUpContextGUI();

        CheckAbilities();
        SASlotSelected = slotToSwap;
        inSpareAbilities = false;
        abilitySwapping = false;
        if (swapArrow) Destroy(swapArrow);
    }

    /// <summary>
    /// Places the spare in slotToSwap and marks the previous occupant, if any, with -1. That
    /// ability is not written into spareAbilities here; it appears there when CheckAbilities
    /// rebuilds the list. Requires a non-null spare, which HandleAbilitiesGUI checks first.
    /// </summary>
    void SwapWithSpare(int num)
    {
        // Swap w/ spare
        BaseAbility tmp1 = creature.SASlots[slotToSwap];
        BaseAbility tmp2 = spareAbilities[num];
        creature.SASlots[slotToSwap] = tmp2;
        tmp2.SASlotNum = slotToSwap;
        if (tmp1 != null)
        {
            tmp1.SASlotNum = -1;
        }
    }

    /// <summary>
    /// Exchanges two slots while allowing either one to be empty. Example: slotToSwap = 1 holds A
    /// and num = 3 is empty, so the first branch is skipped and the second puts A in slot 3 with
    /// SASlotNum 3 and clears slot 1. When both hold abilities, each branch moves one and the
    /// null-clearing lines are skipped. Picking the same slot twice writes the ability back in
    /// place.
    /// </summary>
    void SwapWithSA(int num)
    {
        // Swap w/ sa
        BaseAbility tmp1 = creature.SASlots[slotToSwap];
        BaseAbility tmp2 = creature.SASlots[num];
        if (tmp2 != null)
        {
            creature.SASlots[slotToSwap] = tmp2;
            tmp2.SASlotNum = slotToSwap;
            if (tmp1 == null) creature.SASlots[num] = null;
        }
        if (tmp1 != null)
        {
            creature.SASlots[num] = tmp1;
            tmp1.SASlotNum = num;
            if (tmp2 == null) creature.SASlots[slotToSwap] = null;
        }
    }
}
