/*
 * Runs an NPC shop that shows a row of body parts at fixed spots and lets the player browse and
 * buy them with bits. Start picks the items and creates one display part per spot. UpdateAbility
 * then drives a state machine: the dialog states hand off to the inherited UpdateTalk and Pressed,
 * while SELECT_ITEM and HIGHLIGHT_SELECT read the stick and buttons directly. SetState destroys
 * every sign before building the ones the new state needs, so sign objects live for one state
 * only. parts and shopItems are parallel arrays indexed by spot, and a bought slot stays null in
 * parts.
 */
using UnityEngine;

public class ShopAbilityScript : SpeakAbilityScript
{
	/// <summary>
	/// Buy returns one of these, and HIGHLIGHT_SELECT maps each value to the state of the same
	/// name.
	/// </summary>
	public enum BuyResult
	{
		SUCCES,
		NOT_ENOUGH_BITS,
		INVENTORY_FULL
	};

	private enum State
	{
		STANDBY,
		INTRO,
		SELECT_ITEM,
		HIGHLIGHT_SELECT,
		NOT_ENOUGH_BITS,
		INVENTORY_FULL,
		SOLD_OUT,
		THANKS_OUTRO,
		OUTRO
	};

	/// <summary>
	/// used marks pool entries already taken by the random pick, and marks picked entries the price
	/// sort has already placed.
	/// </summary>
	[System.Serializable]
	public class ShopItem
	{
		public int price = 100;
		public GameObject itemPrefab;
		[HideInInspector]
		public bool used;
	};
    public ShopItem[] shopItemPool;
	/// <summary>
	/// Its length sets how many items are shown, and therefore the sizes of shopItems and parts.
	/// </summary>
	public Vector3[] shopItemSpots = new Vector3[4];
	/// <summary>
	/// Sorted by ascending price; entry i is the item shown at shopItemSpots[i] and created as
	/// parts[i].
	/// </summary>
	private ShopItem[] shopItems;
	private BodyPartScript[] parts;
	public Material partsMat;

	private State state;
	public int introDialog;
	public int notEnoughBitsDialog;
	public int inventoryFullDialog;
	public int soldOutDialog;
	public int thanksOutroDialog;
	public int outroDialog;
	public Vector3 selectItemCamPos;
	public GameObject infoSignPrefab;
	public GameObject partDecriptionPrefab;
	public GameObject choiceSignPrefab;
	public GameObject buySignPrefab;
	private GameObject priceSign;
	private GameObject totalBitsSign;
	private GameObject partDecription;
	private GameObject yesSign;
	private GameObject noSign;
	private GameObject buySign;
	/// <summary>
	/// Index into shopItemSpots, shopItems and parts; left and right input wrap it around both
	/// ends.
	/// </summary>
	private int selected;
	/// <summary>
	/// Horizontal axis from the previous frame, compared against by InputLeft and InputRight to
	/// detect a fresh stick push.
	/// </summary>
	private float preInputX;
	private bool chooseYes;

	public void Start ()
	{
		cam = CameraController.Instance;
		gameHandler = GameHandler.Instance;

		// gameHandler must already be set here, because PickParts reads the game progress, and
		// shopItems must be filled before the loop below indexes it.
		PickParts ();
		parts = new BodyPartScript[shopItemSpots.Length];
		// instantiate the parts
		for(int i = 0; i < parts.Length; i++) {
			parts[i] = ((GameObject)Instantiate (shopItems[i].itemPrefab, shopItemSpots[i], Quaternion.identity)).GetComponent<BodyPartScript>();
			parts[i].SetState (BodyPartState.view);
			parts[i].SetScale (3.5f);
			parts[i].SetMaterial (partsMat);
			// Buy passes this name to RoomForItem, so the clone suffix is stripped to leave the
			// prefab's name.
			parts[i].name = parts[i].name.Replace("(Clone)", string.Empty);
		}

	}

	private void SetPartsToGameProgress()
	{
		shopItems = new ShopItem[shopItemSpots.Length];
		int progress = gameHandler.GetGameProgress();
		for (int i = 0; i < shopItems.Length; i++) {
			shopItems[i] = shopItemPool[(progress * 2) + i];
		}
	}

	/// <summary>
	/// Collects one item per spot into a temporary array, then selection-sorts it by price into
	/// shopItems.
	/// </summary>
	private void PickParts()
	{
		ShopItem[] pickFromShopItems = new ShopItem[shopItemSpots.Length];
		
		// pick from pool
		if (gameHandler.GetGameProgress () > 6)
		{
			// Above progress 6, items are drawn at random; the retry loop only stops on a pool
			// entry not yet marked used, so the same entry is never drawn twice.
			for(int i = 0; i < pickFromShopItems.Length; i++)
			{
				int pickNum = Random.Range (0, shopItemPool.Length);
				while(shopItemPool[pickNum].used)
				{
					pickNum = Random.Range(0, shopItemPool.Length);
				}
				shopItemPool[pickNum].used = true;
				// A new copy starts with used false, which the sort below relies on to pick it up.
				pickFromShopItems[i] = new ShopItem();
				pickFromShopItems[i].price = shopItemPool[pickNum].price;
				pickFromShopItems[i].itemPrefab = shopItemPool[pickNum].itemPrefab;
			}
		}
		//pick chronologicaly
		else
		{
			int gameProgress = gameHandler.GetGameProgress();
			
			if(gameProgress < 0)
			{
				gameProgress = 0;
			}
			
			for(int i = 0; i < pickFromShopItems.Length; i++)
			{
				// Takes consecutive pool entries by reference; for example progress 2 with 4 spots
				// reads pool indices 4 to 7, and the sort below then sets used on those pool
				// entries themselves.
				pickFromShopItems[i] = shopItemPool[(gameProgress * 2) + i];
			}
		}
		
		shopItems = new ShopItem[shopItemSpots.Length];
		
		
		int lowestPrice;
		int lowestPriceNum = -1;
		// sort
		for(int i = 0; i < shopItems.Length; i++)
		{
			// For each output slot, scan for the cheapest entry not yet placed; the strict < keeps
			// the lower index on ties, so prices 300,100,200,100 come out as indices 1,3,2,0.
			lowestPrice = int.MaxValue;
			for(int a = 0; a < pickFromShopItems.Length; a++)
			{
				if(pickFromShopItems[a].used == false && pickFromShopItems[a].price < lowestPrice)
				{
					lowestPriceNum = a;
					lowestPrice = pickFromShopItems[a].price;
				}
			}
			shopItems[i] = new ShopItem();
			shopItems [i].itemPrefab = pickFromShopItems [lowestPriceNum].itemPrefab;
			shopItems [i].price = pickFromShopItems[lowestPriceNum].price;
			pickFromShopItems[lowestPriceNum].used = true;
		}
	}
	
	public override void UpdateAbility ()
    {
		switch (state) {
		case (State.STANDBY):
			// stop is set by SetState(STANDBY), so the first frame back in standby ends the
			// conversation, and StopTalking clears stop again.
			if(stop)
			{
				StopTalking();
			}
			else if(MeetsRequirements () && vision.GetClosest (FactionRelation.hostile) == null)
			{
				ControlScript creatureToTalkTo = vision.GetCreatureToTalkTo (talkRange);

				if(creatureToTalkTo != null)
				{
					// Only the listener is recorded here; SetState(INTRO) then starts the dialog
					// with it.
					talkingTo = creatureToTalkTo;							
					SetState (State.INTRO);
				}
			}
			break;
		case(State.INTRO):
			UpdateTalk ();
			break;
		case(State.SELECT_ITEM):
			//input
			if(InputRight ())
			{
				// Wraps right: with 4 spots, selected 3 becomes 0.
				if(selected == shopItemSpots.Length-1)
				{
					selected = 0;
				}
				else
				{
					selected++;
				}
				
				SelectPart (selected);
				
				gameHandler.PlayClip (Clip.SELECT);
			}

			if(InputLeft ())
			{
				if(selected == 0)
				{
					selected = shopItemSpots.Length-1;
				}
				else
				{
					selected--;
				}
				
				SelectPart (selected);
				
				gameHandler.PlayClip (Clip.SELECT);
			}
			
			// Stored only after both checks, so they compare the current axis against last frame's
			// value.
			preInputX = talkingTo.GetMoveAxisBypass ().x;

			// rotate part
			if(parts[selected])
				parts[selected].transform.Rotate (Vector3.up, Time.deltaTime * 100);
				
			if (talkingTo.GetNewButtonBypass (Button.attack) || talkingTo.GetNewButtonBypass (Button.jump)) {
				if(parts[selected])
				{
					gameHandler.PlayClip (Clip.MENUCLICK);
					SetState (State.HIGHLIGHT_SELECT);
				}
				else
				{
					// Confirming on an empty slot plays the sold-out dialog instead of opening the
					// yes/no choice.
					SetState (State.SOLD_OUT);
				}
			}
			else if(talkingTo.GetNewButtonBypass (Button.specialAbility) && state == State.SELECT_ITEM)
			{
				SetState (State.OUTRO);
			}
			break;
		case(State.HIGHLIGHT_SELECT):

			// Right picks No and left picks Yes; the chosen sign is drawn larger than the other.
			if(InputRight())
			{
				chooseYes = false;
				yesSign.transform.localScale = new Vector3(1.2f,.3f,1);
				noSign.transform.localScale = new Vector3(2,.5f,1);
				gameHandler.PlayClip (Clip.SELECT);
			}
			if(InputLeft())
			{

				chooseYes = true;
				yesSign.transform.localScale = new Vector3(2,.5f,1);
				noSign.transform.localScale = new Vector3(1.2f,.3f,1);
				gameHandler.PlayClip (Clip.SELECT);
			}
			
			preInputX = talkingTo.GetMoveAxisBypass ().x;
			
			// No null check is needed here, because HIGHLIGHT_SELECT is only entered while
			// parts[selected] is set.
			parts[selected].transform.Rotate (Vector3.up, Time.deltaTime * 100);
			
			if (talkingTo.GetNewButtonBypass (Button.attack) || talkingTo.GetNewButtonBypass (Button.jump)) {
				gameHandler.PlayClip (Clip.MENUCLICK);
				if(chooseYes)
				{
					BuyResult result = Buy ();
					
					if(result == BuyResult.SUCCES)
					{
						gameHandler.PlayClip (Clip.GETBIT);
						SetState (State.THANKS_OUTRO);
					}
					else if(result == BuyResult.NOT_ENOUGH_BITS)
					{
						SetState (State.NOT_ENOUGH_BITS);
					}
					else if(result == BuyResult.INVENTORY_FULL)
					{
						SetState (State.INVENTORY_FULL);
					}
				}
				else
				{
					// No goes back to browsing with the same item still selected.
					SetState(State.SELECT_ITEM);
				}
				
			}
			else if(talkingTo.GetNewButtonBypass (Button.specialAbility))
			{
				SetState(State.SELECT_ITEM);
			}
			break;
		case(State.NOT_ENOUGH_BITS):
			UpdateTalk ();
			break;
		case(State.INVENTORY_FULL):
			UpdateTalk ();
			break;
		case(State.SOLD_OUT):
			UpdateTalk ();
			break;
		case(State.THANKS_OUTRO):
			UpdateTalk ();
			break;
		case(State.OUTRO):
			UpdateTalk();
			break;
		}
    }

	private bool InputLeft()
	{
		// True only on the frame the axis crosses -0.5; for example last frame 0.2 and now -0.7
		// gives true, then -0.7 and -0.7 gives false, so holding the stick moves once.
		return preInputX > -.5f && talkingTo.GetMoveAxisBypass ().x <= -.5f;
	}

	private bool InputRight()
	{
		return preInputX < .5f && talkingTo.GetMoveAxisBypass ().x >= .5f;
	}

	// Called if the player presses attack or jump when dialog is playing
	public override void Pressed()
	{
		if(textBox.AtLastChar ())
		{
			if(textBox.AtLastLine ())
			{
				if(state == State.INTRO || state == State.NOT_ENOUGH_BITS || state == State.INVENTORY_FULL || state == State.SOLD_OUT)
				{
					SetState (State.SELECT_ITEM);
				}
				else
				{
					SetState (State.STANDBY);
				}
			}
			else
			{
				textBox.NextLine ();
			}
		}
		else
		{
			textBox.FinishLine ();
		}
	}

	private void SetState(State set)
	{
		// cleanup
		RemoveAllSigns ();

		switch (set) {
		case(State.STANDBY):
			stop = true;
			SetAllPartRotToZero ();
			break;
		case(State.INTRO):
			// Every new conversation starts browsing at the first spot.
			selected = 0;
			StartTalking (talkingTo, introDialog);
			break;
		case(State.SELECT_ITEM):
			// Must come before SelectPart, which writes to priceSign, totalBitsSign and
			// partDecription without null checks.
			CreateSelectSigns ();
			SelectPart (selected);
			RemoveTextBox();
			break;
		case(State.HIGHLIGHT_SELECT):
			CreateChoiceSigns ();
			break;
		case(State.NOT_ENOUGH_BITS):
			// CreateTextBox does nothing while a box exists, so these dialogs depend on
			// SELECT_ITEM having removed the previous box.
			CreateTextBox (notEnoughBitsDialog);
			SetAllPartRotToZero ();
			break;
		case(State.INVENTORY_FULL):
			CreateTextBox(inventoryFullDialog);
			SetAllPartRotToZero ();
			break;
		case(State.SOLD_OUT):
			CreateTextBox(soldOutDialog);
			SetAllPartRotToZero ();
			break;
		case(State.THANKS_OUTRO):
			CreateTextBox(thanksOutroDialog);
			SetAllPartRotToZero();
			break;
		case(State.OUTRO):
			CreateTextBox(outroDialog);
			SetAllPartRotToZero();
			break;
		}
		
		this.state = set;
	}

	/// <summary>
	/// Checks the price first and inventory room second, so a player short of bits gets
	/// NOT_ENOUGH_BITS even if the inventory is also full. Equal bits are enough: 200 bits buy a
	/// 200 item and leave 0. On success the part is reset to its normal scale and rotation, added
	/// to the inventory, and its slot is cleared.
	/// </summary>
	private BuyResult Buy()
	{
		if (gameHandler.GetTotalBits() >= shopItems [selected].price) {
			if(talkingToDynamic.creature.inventory.RoomForItem (parts[selected].name, false))
			{
				parts[selected].ResetScale ();
				parts[selected].transform.rotation = Quaternion.identity;
				talkingToDynamic.creature.inventory.AddMe (parts[selected]);
				gameHandler.AddTotalBits (-shopItems [selected].price);
				parts[selected] = null;
				return BuyResult.SUCCES;
			}
			else
			{
				return BuyResult.INVENTORY_FULL;
			}
		} else {
			return BuyResult.NOT_ENOUGH_BITS;
		}
	}

	private void CreateSelectSigns()
	{
		CreateTotalBitsAndPriceSigns ();
		
		if (!partDecription) {
			partDecription = ((GameObject)Instantiate (partDecriptionPrefab));
		}

		SetToInventoryLayer (partDecription.transform);
	}

	protected void SetToInventoryLayer(Transform t)
	{
		// Uses the layer named "Inventory" plus the listener's camNum, for example "Inventory1",
		// and applies it recursively to every child.
		t.gameObject.layer = LayerMask.NameToLayer ("Inventory" + talkingTo.dynamic.creature.camNum.ToString());
		
		foreach (Transform trans in t)
		{
			SetToInventoryLayer (trans);
		}
	}
	
	private void CreateTotalBitsAndPriceSigns()
	{
		if (!priceSign) {
			priceSign = (GameObject)Instantiate (infoSignPrefab);
		}
		if (!totalBitsSign) {
			totalBitsSign = (GameObject)Instantiate (infoSignPrefab);
		}


		SetToInventoryLayer (priceSign.transform);
		SetToInventoryLayer (totalBitsSign.transform);

		// The text goes on the first child of the sign prefab; total bits sit just below the price
		// sign next to the selected spot.
		totalBitsSign.transform.GetChild (0).GetComponent<TextMesh>().text = "Total bits: \n " + gameHandler.GetTotalBits ().ToString ();
		
		priceSign.transform.position = shopItemSpots [selected] + new Vector3 (2.6f, -1, -.5f);
		priceSign.transform.GetChild (0).GetComponent<TextMesh>().text = "Price: \n " + shopItems [selected].price.ToString ();
		totalBitsSign.transform.position = shopItemSpots [selected] + new Vector3 (2.6f, -1.7f, -.5f);
	}

	private void CreateChoiceSigns()
	{
		if (!yesSign) {
			yesSign = (GameObject)Instantiate (choiceSignPrefab);
		}
		SetToInventoryLayer (yesSign.transform);

		yesSign.transform.GetChild (0).GetComponent<TextMesh> ().text = "Yes";
		yesSign.transform.position = shopItemSpots [selected] + new Vector3 (-1.15f, -1.7f, -.5f);
		
		if (!noSign) {
			noSign = (GameObject)Instantiate (choiceSignPrefab);
		}
		SetToInventoryLayer (noSign.transform);
		
		noSign.transform.GetChild (0).GetComponent<TextMesh> ().text = "No";
		noSign.transform.position = shopItemSpots [selected] + new Vector3 (0.65f, -1.7f, -.5f);
		
		// Each time the choice opens it defaults to Yes, with the scales set to match.
		chooseYes = true;

		yesSign.transform.localScale = new Vector3(2,.5f,1);
		noSign.transform.localScale = new Vector3(1.2f,.3f,1);

		if (!buySign) {
			buySign = (GameObject)Instantiate (buySignPrefab);
		}
		SetToInventoryLayer (buySign.transform);
		buySign.transform.position = shopItemSpots [selected] + new Vector3 (0, -1, -.5f);
		
		// Rebuilds the price and total signs, since SetState destroyed them before calling this.
		CreateTotalBitsAndPriceSigns ();
	}

	private void RemoveAllSigns()
	{
		if (priceSign) {
			Destroy (priceSign);
		}
		if (totalBitsSign) {
			Destroy (totalBitsSign);
		}
		if (partDecription) {
			Destroy (partDecription);
		}
		if (yesSign) {
			Destroy (yesSign);
		}
		if (noSign) {
			Destroy (noSign);
		}
		if (buySign) {
			Destroy (buySign);
		}
		// Destroy only takes effect later in the frame, so the fields are cleared here so that the
		// create methods, checking the same frame, build new signs instead of reusing dying ones.
		priceSign = null;
		totalBitsSign = null;
		partDecription = null;
		yesSign = null;
		noSign = null;
		buySign = null;
	}

	private void SelectPart(int num)
	{
		selected = num;
		
		// Moves the listener's camera goal to the selected spot plus an offset.
		Vector3 spot = (shopItemSpots [num] +  selectItemCamPos);
		
		cam.SetGoal (controlCamNum, spot); 
		cam.tf.rotation = Quaternion.identity;
		
		priceSign.transform.position = shopItemSpots [num] + new Vector3 (2.6f, -1, -.5f);
		// A bought slot shows an empty price and "Sold out." in place of the description.
		if (parts [selected] == null) {
			priceSign.transform.GetChild (0).GetComponent<TextMesh>().text = "Price: \n ";
		} else
		{
			priceSign.transform.GetChild (0).GetComponent<TextMesh>().text = "Price: \n " + shopItems [num].price.ToString ();
		}
		totalBitsSign.transform.position = shopItemSpots [num] + new Vector3 (2.6f, -1.7f, -.5f);
		
		partDecription.transform.position = shopItemSpots [num] + new Vector3 (1f, -1.55f, -.5f);
		if (parts [selected] == null) {
			partDecription.transform.GetChild(0).GetComponent<TextMesh>().text = string.Empty;
			partDecription.transform.GetChild(1).GetComponent<TextMesh>().text = "Sold out.";
		} else {
			string desc;
			desc = parts[selected].GetAbilityDescription();
			if(desc != string.Empty)
			{
				// Adds three line breaks so the ability text and the general description are
				// separated by blank lines.
				desc = desc + "\n\n\n";
			}
			// The name and description are looked up by the index on the prefab's BodyPartScript,
			// not on the display instance.
			partDecription.transform.GetChild(0).GetComponent<TextMesh>().text = desc + gameHandler.partDescriptionData.descriptions[shopItems [num].itemPrefab.GetComponent<BodyPartScript>().index];
			partDecription.transform.GetChild(1).GetComponent<TextMesh>().text = gameHandler.partDescriptionData.names[shopItems [num].itemPrefab.GetComponent<BodyPartScript>().index];
		}
		
		// Straightens every other part so that only the selected one spins.
		for (int i = 0; i < parts.Length; i++) {
			if(parts[i] && i != num)
			{
				parts[i].transform.rotation = Quaternion.identity;
			}
		}
	}
	
	private void SetAllPartRotToZero()
	{
		foreach(BodyPartScript part in parts)
		{
			if(part)
				part.transform.rotation = Quaternion.identity;
		}
	}
}
