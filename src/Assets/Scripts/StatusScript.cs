/*
 * Draws an immediate-mode GUI status panel for each registered creature: lives, bits, ability
 * slots and damage. Creatures are added with AddShowStatusCreature, which skips duplicates, and
 * removed with RemoveShowStatusCreature. InitRects builds pixel rectangles once from the inspector
 * offsets and texture sizes. Every OnGUI pass then draws through DrawTex, which scales each
 * rectangle and shifts it to a per-creature anchor given as a fraction of the screen. Numbers are
 * drawn digit by digit from numbersTex, so that array must hold digit textures 0 to 9 in order.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StatusScript:MonoBehaviour{
	public Texture[] numbersTex = new Texture[10];
	public Texture SASlotsHolderTex;
	public Texture SASlotSelectorTex;
	public PixelOffsets pixelOffsets;
	public Texture livesTex;
	public Texture damageTex;
	public Texture bitsTex;
  
	protected Rect rectSASlot;
	protected Rect rectSASlotsHolder;
	protected Rect rectSASlotsHolderJS;
	protected Rect rectDamage;
	protected Rect rectDamNumbers;
	protected Rect rectLivesNumbers;
	protected Rect rectLives;
	protected Rect rectBits;
	protected Rect rectBitsNums;
	protected bool hide;
	/// <summary>
	/// Starts empty so OnGUI draws nothing until a creature is registered.
	/// </summary>
	protected DynamicObject[] dynArray = new DynamicObject[0];

	void Start(){
		InitRects(new Vector2(0,1f));
	}

	public void Hide(bool set){
		hide = set;
	}

	void OnGUI(){
		if(hide) return;
		for(int i = 0; i<dynArray.Length; i++){
			// Panels sit side by side along the bottom edge, each a quarter of the screen width
			// apart. For example, creature 2 is anchored at x = 0.5 × Screen.width and y =
			// Screen.height.
			ShowCreatureStatus( dynArray[i], i, new Vector2(0.25f*i, 1f), 1f);
		}
	}

	/// <summary>
	/// The rectangle is in unscaled pixels and the anchor is a screen fraction. For example, r.x 40
	/// at scale 1 with from.x 0.25 on an 800-pixel screen draws at x 240.
	/// </summary>
	public void DrawTex( Rect r, Texture t, Vector2 from, float scale){
		r.x = r.x*scale + from.x * Screen.width;
		r.y = r.y*scale + from.y * Screen.height;
		r.width *= scale;
		r.height *= scale;
		GUI.DrawTexture( r, t);
	}
	
	protected void InitRects( Vector2 from){
		from.x = Screen.width*from.x;
		from.y = Screen.height*from.y;
		// The offsets mark each element's bottom-left corner, so the texture height is subtracted
		// to make the element extend upward from that point.
		rectSASlotsHolder = new Rect( pixelOffsets.SASlotsHolder.x, pixelOffsets.SASlotsHolder.y - SASlotsHolderTex.height, SASlotsHolderTex.width, SASlotsHolderTex.height);
    rectSASlot = new Rect(pixelOffsets.SASlotsHolder.x + pixelOffsets.SAIcons[0].x, pixelOffsets.SASlotsHolder.y + pixelOffsets.SAIcons[0].y - SASlotSelectorTex.height, SASlotSelectorTex.width, SASlotSelectorTex.height);
		rectLives = new Rect(pixelOffsets.lives.x, pixelOffsets.lives.y - livesTex.height, livesTex.width, livesTex.height);
		// The lives digits start just right of the lives icon, and each has the size of the
		// digit-0 texture.
		rectLivesNumbers = new Rect( pixelOffsets.lives.x + rectLives.width, pixelOffsets.lives.y - numbersTex[0].height, numbersTex[0].width, numbersTex[0].height);
		rectDamage = new Rect( pixelOffsets.damage.x, pixelOffsets.damage.y - damageTex.height, damageTex.width, damageTex.height);
		rectBits = new Rect(pixelOffsets.bits.x, pixelOffsets.bits.y - bitsTex.height, bitsTex.width, bitsTex.height);
		// Bit digits are drawn at 75% of the digit texture size.
		rectBitsNums = new Rect(pixelOffsets.bitsNums.x, pixelOffsets.bitsNums.y - numbersTex[0].height*0.75f, numbersTex[0].width*0.75f, numbersTex[0].height*0.75f);
		rectDamNumbers = new Rect(pixelOffsets.damNums.x, pixelOffsets.damNums.y - numbersTex[0].height, numbersTex[0].width, numbersTex[0].height);
	}

	/// <summary>
	/// Moves the rectangles back to the inspector offsets and leaves their sizes unchanged.
	/// Subclasses can override it.
	/// </summary>
	protected virtual void SetRects( Vector2 from){
		from.x = Screen.width*from.x;
		from.y = Screen.height*from.y;
		rectSASlotsHolder.x = pixelOffsets.SASlotsHolder.x;
		rectSASlotsHolder.y = pixelOffsets.SASlotsHolder.y - SASlotsHolderTex.height;
		rectSASlot.x = pixelOffsets.SASlotsHolder.x  + pixelOffsets.SAIcons[0].x;
		rectSASlot.y = pixelOffsets.SASlotsHolder.y + pixelOffsets.SAIcons[0].y  - SASlotSelectorTex.height;
		rectLives.x = pixelOffsets.lives.x;
		rectLives.y = pixelOffsets.lives.y - livesTex.height;
		rectLivesNumbers.x = pixelOffsets.lives.x + rectLives.width;
		rectLivesNumbers.y = pixelOffsets.lives.y - numbersTex[0].height;
		rectDamage.x = pixelOffsets.damage.x;
		rectDamage.y = pixelOffsets.damage.y - damageTex.height;
		rectBits.x = pixelOffsets.bits.x;
		rectBits.y = pixelOffsets.bits.y - bitsTex.height;
		rectBitsNums.x = pixelOffsets.bitsNums.x;
		rectBitsNums.y = pixelOffsets.bitsNums.y - numbersTex[0].height*0.75f;
		rectDamNumbers.x = pixelOffsets.damNums.x;
		rectDamNumbers.y = pixelOffsets.damNums.y - numbersTex[0].height;
 	}

	protected void ShowCreatureStatus( DynamicObject dyn, int num, Vector2 from, float scale){
		//Status indicators
		if(dyn != null && !dyn.hideStatusGUI){
			DrawTex( rectLives, livesTex, from, scale);
			String livesStr = dyn.GetLives().ToString();
			// At most the first two characters of the lives count are drawn, each one digit-width
			// further right.
			for(int i = 0; i<2;i++){
				if(livesStr.Length-1 < i) continue;
				Rect r = rectLivesNumbers;
				r.x += rectLivesNumbers.width*i;
				// While lives are changing and the game is not paused, each digit jitters by a
				// random scaled pixel offset from -15 to 14, since the integer Random.Range
				// excludes its maximum.
				if(dyn.livesChange && Time.timeScale > 0) {
					r.x += UnityEngine.Random.Range(-15,15)*scale;
					r.y += UnityEngine.Random.Range(-15,15)*scale;
				}
				int digit = int.Parse(livesStr[i].ToString());
				DrawTex( r, numbersTex[digit], from, scale);
			}
			// Bits appear only while the count is changing or the inventory is open, up to six
			// digits.
			if(dyn.bitsChange || dyn.creature.HasInventoryOpen()){
				DrawTex( rectBits, bitsTex, from, scale);
				String bitsStr = dyn.bits.ToString();
				for(int i = 0; i<6;i++){
					if(bitsStr.Length-1 < i) continue;
					Rect r = rectBitsNums;
					r.x += rectBitsNums.width*i;
					int digit = int.Parse(bitsStr[i].ToString());
					DrawTex( r, numbersTex[digit], from, scale);
				}
			}
			// A creature with zero lives shows only lives and bits, with no ability slots or
			// damage.
			if(dyn.GetLives() == 0) return;
			if(dyn.human){
				DrawTex( rectSASlotsHolder, SASlotsHolderTex, from, scale);
				for(int iii = 0; iii<4;iii++){
					Rect r = rectSASlot;
          // Each slot is placed from the holder's bottom edge plus that slot's own offset, so all
          // four offsets are read.
          r.x = rectSASlotsHolder.x + pixelOffsets.SAIcons[iii].x;
          r.y = rectSASlotsHolder.y + rectSASlotsHolder.height + pixelOffsets.SAIcons[iii].y - SASlotSelectorTex.height;
					Texture t = dyn.creature.GetSAIconTexture(iii);
					if(t != null){
						DrawTex( r, t, from, scale);
					}
					// The selector frame is drawn over the icon of the active slot.
					if(iii == dyn.creature.GetActiveSASlot()){
						DrawTex( r, SASlotSelectorTex, from, scale);
					}
				}
			}
			
			//show damage
			if(!dyn.GetIsDead()){
				DrawTex( rectDamage, damageTex, from, scale);
				// Damage is rounded to the nearest whole number by adding 0.5 and truncating, so
				// 12.6 shows 13. Up to four digits are drawn.
				String tStr = ((int)(dyn.GetDamage()+0.5f)).ToString();
				for(int i = 0; i<4;i++){
					if(tStr.Length-1 < i) continue;
					Rect r = rectDamNumbers;
					r.x += rectDamNumbers.width*i;
					if(dyn.damageChange && Time.timeScale > 0) {
						r.x += UnityEngine.Random.Range(-15,15)*scale;
						r.y += UnityEngine.Random.Range(-15,15)*scale;
					}
					int digit = int.Parse(tStr[i].ToString());
					DrawTex( r, numbersTex[digit], from, scale);
				}
			}
		}
	}

	public void AddShowStatusCreature( DynamicObject thisOne){
		// Registering a creature that is already listed does nothing.
		foreach(DynamicObject dyn in dynArray){
			if(thisOne == dyn) return;
		}
		ArrayUtilities.AddToDynamicObjArray( thisOne, ref dynArray);
	}

	public void RemoveShowStatusCreature( DynamicObject dyn){
		ArrayUtilities.RemoveFromDynamicObjArray( dyn, ref dynArray);
	}
	
	/// <summary>
	/// Pixel anchors set in the inspector. SAIcons holds one offset per ability slot, and
	/// ShowCreatureStatus reads all four.
	/// </summary>
	[Serializable]
	public class PixelOffsets{
		public Vector2 SASlotsHolder;
		public Vector2 lives;
		public Vector2 bits;
		public Vector2 bitsNums;
		public Vector2 damage;
		public Vector2 damNums;
		public Vector2[] SAIcons = new Vector2[4];
	}

}
