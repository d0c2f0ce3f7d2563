/*
 * Builds a creature from cloned ability objects and body parts, then drives its abilities every
 * frame. Awake runs Init once, which clones the inspector abilities into the abilities list, may
 * clone and attach starting parts, and fills the special ability slots for non-human creatures.
 * Each Update turns a human player's move input into an active slot index, then UpdateAbilities
 * runs the eligible abilities, destroys any queued for detaching and calls Die if that was
 * requested. SetBuild and GetBuild convert attached parts and slot choices to and from a Build
 * record by resource name. SASlots and each ability's SASlotNum must agree; FreeSASlot, SetSASlot
 * and ResetSASlots update both sides.
 */
using UnityEngine;
using System.Collections;

public class CreatureScript : MonoBehaviour
{
	[HideInInspector]
	public bool isInit = false;
	
	[HideInInspector]
	public ControlScript ctrl;
	[HideInInspector]
	public MotionScript motion;
	[HideInInspector]
    public InventoryAbilityScript inventory;
	[HideInInspector]
    public InteractAbilityScript interactAbility;
	[HideInInspector]
    public ShieldAbilityScript shieldAbility;
	[HideInInspector]
	public Transform tf;
	[HideInInspector]
	public DynamicObject dynamic;
	
	public Material palette;
	
	public BaseAbility[] abilitySlots;
	/// <summary>
	/// Each index is a direction chosen in Update: 0 no input, 1 up, 2 left or right, 3 down. A
	/// filled entry's SASlotNum equals its index.
	/// </summary>
	public BaseAbility[] SASlots = new BaseAbility[4]; //The four special ability slots
	[HideInInspector]
	public int camNum = -1;
	
	/// <summary>
	/// Holds the instantiated ability clones, not the prefabs; each clone's abilitySlotNum is its
	/// index here, and Ability(i) does the cast.
	/// </summary>
	public ArrayList abilities;
	/// <summary>
	/// Drained at the end of every UpdateAbilities: each live entry is detached and destroyed, then
	/// the list is replaced with a new empty one.
	/// </summary>
	public ArrayList abilitiesToDetach;
	
	public GameObject bit;
	public int bitsAmount = 4;
	private GameObject target;
	
	/// <summary>
	/// Only special abilities whose SASlotNum equals this value may update; it changes only through
	/// SetActiveSASlot.
	/// </summary>
	private int activeSASlot = 0;
	
	public bool randomEnemy = false;
	
	public bool scalePartsUp = false;
	public float scaleUpScale = 3.5f;
	
	/// <summary>
	/// Cleared at the start of each UpdateAbilities and checked at its end, so a request made
	/// during the loop delays Die until every ability has run that frame.
	/// </summary>
	[HideInInspector]
	public bool dieAfterAbilityUpdates = false;
	
	public bool fixThoseFuckingShoulders = false;
	public Transform leftShoulderBone;
	
	public PartSpot[] partSpots;
	
	public void Awake()
	{
		Init();
	}

	public virtual void Init()
	{
		// Makes Init idempotent, so a call before Awake is not repeated.
		if (isInit) return;
		
		camNum = -1;
		
		dynamic = GetComponent<DynamicObject>(); 
		ctrl = GetComponent<ControlScript>(); 
		motion = GetComponent<MotionScript>(); 
		tf = transform;
		
		if (!leftShoulderBone)
			leftShoulderBone = transform.Find("animHolder/anim/hip/chest/shoulderSpikeLeft");
		
		// Human creatures persist across scene loads.
		if (dynamic.human)
			DontDestroyOnLoad(gameObject);
		
		
		//Create a list of all abilities
		abilitiesToDetach = new ArrayList();
		// Starts with the prefab references; the loop below replaces each entry with its own
		// instance.
		abilities = new ArrayList(abilitySlots);
		
		for (int i=0; i<abilities.Count; i++)
		{
			//Get a copy of this ability
			abilities[i] = ((GameObject)Instantiate(Ability(i).gameObject, transform.position, Quaternion.identity)).GetComponent<BaseAbility>();
			Ability(i).abilitySlotNum = i;
			Ability(i).AttachedInit(gameObject);
		}
		
		//Attach immediate body parts to this creature (that are not human, or are using Inspector build)
		if (!dynamic.human || (Application.isEditor && GameHandler.Instance.useInspectorBuild))
		{
			if (!randomEnemy)
			{
				for (int i=0; i<partSpots.Length; i++)
				{
					if (partSpots[i].part == null)
						continue;
					
					// Instantiate adds "(Clone)" to the name. Restoring the prefab name keeps it
					// usable as a resource name in SetBuild and GetBuild.
					string name = partSpots[i].part.name;;
					partSpots[i].part = (GameObject)Instantiate(partSpots[i].part, transform.position, Quaternion.identity);
					partSpots[i].part.name = name;
					
					BodyPartScript bps = partSpots[i].part.GetComponent<BodyPartScript>();
					// A part that does not fit this spot's bone type is dropped, although the spot
					// still refers to the clone.
					if (bps.FitsOn(partSpots[i].type))
						bps.Attach(this, i);
					else
						bps.SetState(BodyPartState.drop);
				}
				
				if (palette != null)
					SetPalette(palette);
			}
		}
		
		//Attach immediate abilities to this creature
		if (!dynamic.human)
		{
			ResetSASlots();
		}
		
		isInit = true;
	}
	
	
	public virtual void Update()
	{
		// Dummy creatures take no input and update no abilities.
		if (dynamic.dummy) return;
		
		if (dynamic.human)
		{
			Vector2 moveAxis = ctrl.GetMoveAxis();
			
			// With digital input, up beats down, and down beats sideways; for example (1,1) gives
			// slot 1.
			if (!Controls.MovementIsAxisControlled(dynamic.playerNum))
			{
				if (moveAxis == Vector2.zero) //Not pressing anything
					SetActiveSASlot(0);
				else if (moveAxis.y > 0) //Press up
					SetActiveSASlot(1);
				else if (moveAxis.y < 0) //Press down
					SetActiveSASlot(3);
				else if (moveAxis.x != 0) //Press right or left
					SetActiveSASlot(2);
				
			}
			else
			{
				// With analog input, the larger component wins and a tie goes sideways: (0.5,0.5)
				// gives slot 2 and (0.3,-0.6) gives slot 3. SetActiveSASlot ignores the change
				// while a slotted ability is in use.
				if (moveAxis == Vector2.zero) //Not pressing anything
					SetActiveSASlot(0);
				else if (Mathf.Abs(moveAxis.y) > Mathf.Abs(moveAxis.x)) //Press mostly up or down
				{
					if (moveAxis.y > 0) //Up
						SetActiveSASlot(1);
					else
						SetActiveSASlot(3); //Down
				}
				else //Mostly right or left
					SetActiveSASlot(2);
				
			}
				
		}
		
		UpdateAbilities();
	}
	
	public IEnumerator UnhittableBlink()
	{
		// Eight hide-and-show cycles 0.08 s apart give fifteen waits, about 1.2 s in all. The
		// routine only clears unHittable at the end; the caller sets it.
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		

		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		yield return new WaitForSeconds(0.08f);
		
		HideAllBodyParts(true);
		yield return new WaitForSeconds(0.08f);
		HideAllBodyParts(false);
		
		dynamic.unHittable = false;
	}
	
	private void UpdateAbilities()
	{
		dieAfterAbilityUpdates = false;//Die after we update all abilities, otherwise they don't get updated
		
		// These three run every frame without any button check, and the loop below skips them so
		// they are not updated twice.
		if (interactAbility)
			interactAbility.UpdateAbility();
		
		if (shieldAbility)
			shieldAbility.UpdateAbility();
		
		if (inventory)
			inventory.UpdateAbility();
		
		foreach (BaseAbility ab in abilities)
		{
			if (ab == null || ab == interactAbility || ab == shieldAbility || ab == inventory) continue;
			
			// Non-special abilities are always eligible. A special one is eligible only in the
			// active slot, so an unslotted one (SASlotNum -1) never runs. An eligible ability
			// updates if it always updates, is in use, or sees a new button press.
			if (!ab.specialAbility || ab.SASlotNum == activeSASlot)
			{
				if (ab.alwaysUpdate || ab.isBeingUsed || ab.GetNewButton())
					ab.UpdateAbility();
			}	
			
			// An OnceInAir ability gets back its air use only when it is idle and the creature is
			// on the ground.
			if (!ab.isBeingUsed)
			{
				if (ab.usability == BaseAbility.Usability.OnceInAir)
					if (motion.onGround)
						ab.onceInAirUsed = false;
			}
		}
		
		foreach (BaseAbility ab in abilitiesToDetach)
		{
			if (ab)
			{
				ab.Detach();
				Destroy(ab.gameObject);
			}
		}
		
		abilitiesToDetach = new ArrayList();
		
		if (dieAfterAbilityUpdates)
			dynamic.Die();
	}
	
	/// <summary>
	/// Resets the air-use flag without checking the ground.
	/// </summary>
	public void ResetAllAbilityAirUsed()
	{
		foreach (BaseAbility ab in abilities)
		{
			if (ab.usability == BaseAbility.Usability.OnceInAir)
				ab.onceInAirUsed = false;
		}
	}
	
	public BaseAbility Ability(int num)
	{
		return (BaseAbility)abilities[num];
	}
	
	/**
	 * Build stuff
	 */
	
	public void SetBuild(Build build)
	{
		// A null build leaves parts and slots as they are.
		if (build == null) return;
		
		for (int i=0; i<partSpots.Length; i++)
		{
			//Detach old body part
			if (partSpots[i].part != null)
				partSpots[i].part.GetComponent<BodyPartScript>().Detach(this, BodyPartState.destroy);
			
			// The resource path drops any "(Clone)" suffix, but the object keeps the exact name
			// from the build.
			GameObject part = (GameObject)Instantiate(Resources.Load("Parts/BodyParts/" + build.parts[i].Replace("(Clone)", "")));
			part.name = build.parts[i];
			BodyPartScript bps = part.GetComponent<BodyPartScript>();
			
			//Just in case someone enters a save file an illegal part, set to default
			if (!bps.FitsOn(partSpots[i].type))
			{
				//Save the part so they don't lose it
				PartCollection coll = SaveScript.LoadCollection();
				// An unfit part goes into the saved collection once, guarded by isSaved. A default
				// part of the spot's type takes its place.
				if (!bps.isSaved)
				{
					SaveScript.AddPartToCollection(build.parts[i], 1, ref coll);
					bps.isSaved = true;
				}
				
				SaveScript.SaveCollection(coll);
				
				//Set to default
				Destroy(part);
				bps = GetDefaultPart(partSpots[i].type).GetComponent<BodyPartScript>();
			}
			
			
			//We don't need to check if it fits on because we checked already
			Material mat = (Material)Resources.Load("Parts/PartPalets/" + build.partPalets[i]);
			// If the build's palette is missing, the player's default palette for this playerNum
			// is used.
			if (mat == null)
				mat = (Material)Resources.Load("Parts/PartPalets/" + GameHandler.Instance.playerMats[dynamic.playerNum]);
			
			bps.SetMaterial(mat);
			
			bps.Attach(this, i);
		}
		
		// Holds the ability indices already placed, so one ability object never fills two slots. A
		// second slot with the same name takes another copy if one exists. A name with no match
		// leaves its slot empty.
		ArrayList usedAbilities = new ArrayList();
		//Set build special abilities
		for (int i=0; i<4; i++)
		{
			FreeSASlot(i);
		}
		for (int i=0; i<4; i++)
		{
			if (build.slotSpecialAbility[i] == "") continue;
			
			for (int j=0; j<abilities.Count; j++)
			{
				if (usedAbilities.Contains(j)) continue;
				
				// GetBuild stores SASlots names without stripping, so these names match the
				// clones' names.
				if (Ability(j).name == build.slotSpecialAbility[i])
				{
					usedAbilities.Add(j);
					
					SASlots[i] = Ability(j);
					
					Ability(j).SASlotNum = i;
					break;
				}
			}
		}
	}
	
	public Build GetBuild()
	{
		// Every part spot must hold a part here. Part names lose "(Clone)" and palettes lose "
		// (Instance)", so SetBuild can load them as resources again.
		Build build = new Build();
		
		for (int i=0; i<partSpots.Length; i++)
		{
			build.parts[i] = partSpots[i].part.name.Replace("(Clone)", "");
			build.partPalets[i] = partSpots[i].part.GetComponent<BodyPartScript>().parts[0].renderer.material.name.Replace(" (Instance)", "");
		}
		
		for (int i=0; i<4; i++)
		{
			if (SASlots[i] == null)
				build.slotSpecialAbility[i] = "";
			else
				build.slotSpecialAbility[i] = SASlots[i].name;
		}
		
		return build;
	}
	
	/// <summary>
	/// Returns a new instance; any other bone type gives null.
	/// </summary>
	private GameObject GetDefaultPart(BoneType type)
	{
		switch (type)
		{
			case BoneType.ARM:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultArm"));
			
			case BoneType.LEG:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultLeg"));
			
			case BoneType.CHEST:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultChest"));
			
			case BoneType.HEAD:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultHead"));
			
			case BoneType.HIP:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultHip"));

			case BoneType.SHOULDER:
				return (GameObject)Instantiate(Resources.Load("Parts/BodyParts/defaultShld"));
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing here; subclasses may override it.
	/// </summary>
	public virtual void DamagePart(int num, float dmg)
	{
		
	}
	
	/// <summary>
	/// Any transform without an ability, body part or part segment component counts as a bone.
	/// </summary>
	public bool IsBone(Transform thisGuy)
	{
		if (thisGuy.GetComponent<BaseAbility>() != null) return false;
		if (thisGuy.GetComponent<BodyPartScript>() != null) return false;
		if (thisGuy.GetComponent<PartSegmentScript>() != null) return false;
		return true;
	}
	
	/**
	 * Body part stuff
	 */
	public void DetachAllBodyParts()
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			//Detach old body part
			if (partSpots[i].part != null)
				partSpots[i].part.GetComponent<BodyPartScript>().Detach(this, BodyPartState.blastOff);
		}
	}
	
	public void HideAllBodyParts(bool hide)
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			if (partSpots[i].part != null)
				partSpots[i].part.GetComponent<BodyPartScript>().Hide(hide);
		}
	}
	
	/// <summary>
	/// Returns the original material of the first CHEST spot, or null if there is no CHEST spot.
	/// </summary>
	public Material GetMainPartMat()
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			if (partSpots[i].type == BoneType.CHEST)
				return partSpots[i].part.GetComponent<BodyPartScript>().originalMat;
		}
		return null;
	}
	
	public string GetMainPartMatName()
	{
		return GetMainPartMat().name;
	}
	
	public bool CanDropAPart()
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			if (partSpots[i].part != null && partSpots[i].drop)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Each round rebuilds the list of filled, droppable spots and picks one at random. With 3
	/// candidates and Random.value 0.7, index (int)2.1 = 2 is chosen. Clearing drop keeps that spot
	/// out of later rounds. The method returns early once nothing is left to drop.
	/// </summary>
	public void DetachAmountOfBodyParts(int amount)
	{
		for (int i=0; i<amount; i++)
		{
			//List all parts
			int[] allParts = new int[partSpots.Length];
			int numParts = 0;
			for (int j=0; j<partSpots.Length; j++)
			{
				if (partSpots[j].part != null && partSpots[j].drop)
				{
					allParts[numParts] = j;
					numParts++;
				}
			}
			
			//There's no parts to dropo
			if (numParts == 0) return;
			
			int randomNum = (int)(Random.value * numParts);
			
			partSpots[allParts[randomNum]].part.GetComponent<BodyPartScript>().Detach(this, BodyPartState.blastOff);
			
			partSpots[allParts[randomNum]].drop = false;
		}
	}
	
	public void SetPalette(Material mat)
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			if (partSpots[i].part != null)
			{
				BodyPartScript bps = partSpots[i].part.GetComponent<BodyPartScript>();
				bps.SetMaterial(mat);
			}
		}
	}
	
	public void GiveEffectMat(Material effectMat)
	{
		for (int i = 0; i < partSpots.Length; i++)
		{
			if (partSpots[i].part != null)
			{
				BodyPartScript bps = partSpots[i].part.GetComponent<BodyPartScript>();
				bps.GiveEffectMat (effectMat);
			}
		}
	}
	
	/// <summary>
	/// After the delay, every attached part gets back its originalMat, undoing GiveEffectMat.
	/// </summary>
	public IEnumerator ReturnToOriginalMat (float after)
	{
		yield return new WaitForSeconds (after);

		for (int i = 0; i < partSpots.Length; i++)
		{
			if (partSpots[i].part != null)
			{
				BodyPartScript bps = partSpots[i].part.GetComponent<BodyPartScript>();
				bps.SetMaterial(bps.originalMat);
			}
		}
	}
	
	public int CountBodyParts()
	{
		int num = 0;
		for (int i=0; i<partSpots.Length; i++)
		{
			if (partSpots[i].part != null)
				num ++;
		}
		return num;
	}
	/// <summary>
	/// These only clear the spot's reference; they neither detach nor destroy the part.
	/// RemoveBodyPartAt clears every spot on that bone.
	/// </summary>
	public void RemoveBodyPart(int num)
	{
		partSpots[num].part = null;
	}
	
	public void RemoveBodyPartAt(Transform thisBone)
	{
		for (int i=0; i<partSpots.Length; i++)
		{
			if (thisBone == partSpots[i].bone)
				partSpots[i].part = null;
		}
	}
	
	/**
	 * Ability stuff
	 */
	public bool HasInventoryOpen()
	{
		if (inventory && inventory.isBeingUsed)
			return true;
		return false;
	}
	
	public void PutInventoryInCollection()
	{
		inventory.SaveParts();
	}
	
	public void EmptyInventory()
	{
		inventory.Empty();
	}
	
	/// <summary>
	/// Returns the first ability in list order that is in use.
	/// </summary>
	public BaseAbility GetAbilityInUse()
	{
		foreach (BaseAbility ab in abilities)
		{
			if (ab.isBeingUsed)
				return ab;
		}
		
		return null;
	}
	
	public void StopAllAbilities()
	{
		foreach (BaseAbility ab in abilities)
		{
			if (ab.isBeingUsed)
				ab.StopAbility();
		}
	}
	
	/// <summary>
	/// Returns the first disease ability of the given type, or null.
	/// </summary>
	public DiseaseAbilityScript HasDisease(DiseaseAbilityScript.DiseaseType type)
	{
		foreach (BaseAbility ab in abilities)
		{
			DiseaseAbilityScript diease = ab.GetComponent<DiseaseAbilityScript>();
			
			if (diease != null)
			{
				if (diease.diseaseType == type)
					return diease;
			}
		}
		return null;
	}
	
	public void RemoveAllDiseases()
	{
		for (int i=0; i<abilities.Count; i++)
		{
			// Expire is called, but the ability stays in the abilities list here.
			DiseaseAbilityScript diease = ((BaseAbility)abilities[i]).GetComponent<DiseaseAbilityScript>();
			
			if (diease != null)
			{
				diease.Expire();
			}
		}
	}
	
	/// <summary>
	/// True if any ability in use allows air movement.
	/// </summary>
	public bool canAirMoveInCurrentAbility()
	{
		foreach (BaseAbility ab in abilities)
		{
			if (ab != null)
			{
				if (ab.isBeingUsed)
					if (ab.canAirMove)
						return true;
			}
		}
		return false;
	}
	
	/**
	 * Ai stuff
	 */
	
	public void SetTarget (GameObject _target)
	{
		target = _target;
	}
	
	public GameObject GetTarget()
	{
		return target;
	}
	
	public bool HasTarget ()
	{
		return (target != null);
	}
	
	
	/**
	 * Special ability slot stuff
	 */
	
	public void FreeSASlot(int targetSlot)
	{
		if (SASlots[targetSlot] != null)
			SASlots[targetSlot].SASlotNum = -1;
		SASlots[targetSlot] = null;
	}
	
	/// <summary>
	/// Only the target slot's old occupant is unslotted. Any other SASlots entry that holds the
	/// same ability is left as it is.
	/// </summary>
	public void SetSASlot(int forAbilityNum, int targetSlot)
	{
		if (SASlots[targetSlot] != null)
			SASlots[targetSlot].SASlotNum = -1;
		SASlots[targetSlot] = Ability(forAbilityNum);
		Ability(forAbilityNum).SASlotNum = targetSlot;
	}
	
	/**
	 * Clears all SA slots and gives the bearer the first found SA of each type
	 */
	public void ResetSASlots()
	{
		// Builds a new array and unslots every ability first, so no stale SASlotNum remains.
		SASlots = new BaseAbility[4];
		for (int j=0; j<abilities.Count; j++)
		{
			Ability(j).SASlotNum = -1;
		}
		
		for (int s=0; s<SASlots.Length; s++)
		{
			// Names are compared on GameObjects, so same-named abilities fill at most one slot.
			// For example, abilities Dash, Jump, Dash give slot 0 the last Dash, slot 1 Jump, and
			// leave slots 2 and 3 empty.
			for (int j=abilities.Count-1; j>=0; j--) //Count back so we overwrite older abilities with the new build abilities
			{
				if (!Ability(j).specialAbility) continue;
				
				bool unique = true;
				for (int k=0; k<SASlots.Length; k++)
				{
					if (SASlots[k] != null && (SASlots[k].gameObject).name == (Ability(j).gameObject).name)						
						unique = false;
				}
				
				if (unique)
				{
					SASlots[s] = Ability(j);
					Ability(j).SASlotNum = s;
					break;
				}
			}
		}
	}
	
	public int GetActiveSASlot()
	{
		return activeSASlot;
	}
	
	public void SetActiveSASlot(int slot)
	{
		//Don't switch slots during usage
		for (int i=0; i<SASlots.Length; i++)
		{
			if (SASlots[i] != null)
				if (SASlots[i].isBeingUsed)
					return;
		}
		
		// The change is skipped while a slotted ability is in use, so the previous slot stays
		// active.
		activeSASlot = slot;
	}
	
	public Texture GetSAIconTexture(int slot)
	{
		// An empty slot gives no icon.
		if (SASlots[slot] == null) return null;
		
		return SASlots[slot].specialAbilityIcon;
	}
}
