/*
 * Runs a locked-room fight: on the first player entry it moves the respawn point, fills two grid
 * rectangles with barrier blocks and spawns enemies in waves. CheckForVictory polls every 0.2 s,
 * spawning the next wave when one dies and opening the room after the last. Opening reverses the
 * barrier animations, removes the barriers, drops a checkpoint block, destroys leftover enemies,
 * deactivates the object and resets its state. All positions are grid cells shifted by offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ClosedRoomTriggerScript : MonoBehaviour {
	
	public Vector2 closeBlocksFrom1;
	public Vector2 closeBlocksSize1;
		
	public Vector2 closeBlocksFrom2;
	public Vector2 closeBlocksSize2;
	
	public Color32 closeBlockColor;
	
	public Vector2[] spawnLocations;
	
	public Vector2 teleblockPos;
	public Vector2 checkPointPos;
	
	public FamilyScript[] creatureFamilies;
	
	/// <summary>
	/// Every enemy spawned across all waves; destroyed ones test false.
	/// </summary>
	private ArrayList spawnedEnemies = new ArrayList();
	
	/// <summary>
	/// standby is false during the fight; cleared turns true after the last wave, which stops
	/// polling and blocks re-entry.
	/// </summary>
	bool standby = true;
	bool cleared = false;
	
	/// <summary>
	/// Index of the next creature family to spawn.
	/// </summary>
	int atEnemies = 0;
	
	public float spawnAfter = 1f;
	
	private ArrayList blockAnim = new ArrayList();
	
	public GameObject spawnEffect;
	
	public bool isTriggerFight = true;
	
	/// <summary>
	/// Length of the activate clip, taken from the last barrier set; used to play it backward and
	/// to wait before removing barriers.
	/// </summary>
	private float animLength;
	
	public Vector2 offset = Vector2.zero;
	
	public void OnTriggerEnter(Collider c)
	{
		if(standby && !cleared && c.gameObject.tag == "Player")
		{
			CameraController.Instance.Shake(CameraShakes.SMALL, c.GetComponent<CreatureScript>().camNum);
			CloseRoom();
		}
	}
	
	void CloseRoom()
	{
		standby = false;
		LevelScript lvl = LevelScript.Instance;
		lvl.SetRespawnPos(checkPointPos + offset);
		
		CloseOff(closeBlocksFrom1 + offset, closeBlocksSize1);
		CloseOff(closeBlocksFrom2 + offset, closeBlocksSize2);
		// Disabling the collider stops further entries from triggering until Reset.
		collider.enabled = false;
		
		if(isTriggerFight)
		{
			MusicHandlerScript.Instance.StartTriggerFightMusic();
			// A zero teleblockPos disables the teleport block.
			if(GameHandler.Instance.playersToSpawn > 1 && teleblockPos != Vector2.zero)
			{
				PlaceTeleBlock();
			}
		}
		
		StartCoroutine(SpawnCreatures());
	}

	void Reset()
	{
		standby = true;
		cleared = false;
		atEnemies = 0;
		blockAnim.Clear();
		collider.enabled = true;
	}
	
	IEnumerator OpenRoom()
	{
		yield return new WaitForSeconds(1.5f);
		standby = true;
		
		AnimateOpenUp();
		if(isTriggerFight)
		{
			GameHandler.Instance.PlayClip(Clip.TRIGGEREND);
			MusicHandlerScript.Instance.StopTriggerFightMusic();
			if(GameHandler.Instance.playersToSpawn > 1 && teleblockPos != Vector2.zero)
			{
				// PlaceTeleBlock overwrote teleblockPos with the landed, already offset cell, so
				// no offset is added here.
				LevelScript.Instance.DestroyBlock((int)teleblockPos.x, (int)teleblockPos.y);
			}
		}
		
		yield return new WaitForSeconds(animLength);
		
		StopAllCoroutines();
		
		OpenUp(closeBlocksFrom1 + offset, closeBlocksSize1);
		OpenUp(closeBlocksFrom2 + offset, closeBlocksSize2);
		
		PlaceCheckPointBlock();
		
		foreach(GameObject g in spawnedEnemies)
		{
			if(g)
			{
				Destroy(g);
			}
		}
		
		// Reset after deactivation restores idle state and re-enables the collider.
		gameObject.SetActive(false);
		Reset();
	}
	
	IEnumerator SpawnCreatures()
	{
		yield return new WaitForSeconds(spawnAfter);
		
		for(int i = 0;i < spawnLocations.Length; i++)
		{
			if(spawnEffect != null)
			{
				Instantiate(spawnEffect, spawnLocations[i] + offset, spawnEffect.transform.localRotation);
			}
			GameHandler.Instance.PlayClip(Clip.SPAWN);
		}
		
		yield return new WaitForSeconds(.5f);
		
		// Each wave spawns at most one enemy per location until the families run out; 3 locations
		// and 7 families give waves of 3, 3 and 1.
		for(int i = 0;i < spawnLocations.Length && atEnemies < creatureFamilies.Length; i++)
		{
			spawnedEnemies.Add(creatureFamilies[atEnemies].CreateMember(spawnLocations[i] + offset));
			atEnemies++;
		}
		
		StartCoroutine(CheckForVictory());
	}
	
	IEnumerator CheckForVictory()
	{
		yield return new WaitForSeconds(.2f);
		
		bool stillAlive = false;
		foreach(GameObject g in spawnedEnemies)
		{
			if(g)
			{
				stillAlive = true;
				break;
			}
		}
		
		// A dead wave either opens the room or spawns another wave, whose SpawnCreatures starts a
		// fresh poll.
		if(!stillAlive && !cleared)
		{
			if(atEnemies >= creatureFamilies.Length)
			{
				cleared = true;
				StartCoroutine(OpenRoom());
			}
			else
			{
				StartCoroutine(SpawnCreatures());
			}
		}
		else if(!cleared)
		{
			StartCoroutine(CheckForVictory());
		}
	}
	
	void CloseOff(Vector2 from, Vector2 size)
	{
		LevelScript lvl = LevelScript.Instance;
		
		// Cells run from the floored start across size cells: from (4,2) size (2,3) fills x 4–5, y
		// 2–4.
		for(int i = (int)from.x; i < from.x + size.x; i++)
		{
			for(int j = (int)from.y; j < from.y + size.y; j++)
			{
				Animation anim = lvl.SetBlockFromColor(i, j, closeBlockColor)
					.transform.GetChild(0).gameObject.animation;
				
				blockAnim.Add(anim);
					
				anim.Play("activate");
					
				animLength = anim["activate"].length;
			}
		}
	}
	
	void AnimateOpenUp()
	{
		for(int i = 0; i < blockAnim.Count; i++)
		{
			// Negative speed starting at the clip end plays activate backward before OpenUp
			// removes the blocks.
			if(blockAnim[i] != null)
			{
				((Animation)blockAnim[i])["activate"].speed = -1;
				((Animation)blockAnim[i])["activate"].time = animLength;
				((Animation)blockAnim[i]).Play("activate");
			}
		}
	}
	
	void OpenUp(Vector2 from, Vector2 size)
	{
		LevelScript lvl = LevelScript.Instance;
		
		for(int i = (int)from.x; i < from.x + size.x; i++)
		{
			for(int j = (int)from.y; j < from.y + size.y; j++)
			{
				lvl.DestroyBlock(i, j);
			}
		}
	}
	
	void PlaceCheckPointBlock()
	{
		LevelScript lvl = LevelScript.Instance;
		
		int x = (int)(checkPointPos.x + offset.x);
		int y = (int)(checkPointPos.y + offset.y);
			
		// Drops down until the cell below is solid, a platform or outside the level, so the block
		// rests on a floor.
		while(lvl.IsLegal(x, y))
		{
			if(lvl.IsLegal(x, y-1))
			{
				if(!lvl.BlockIsPlatform(x, y-1) && !lvl.GetSolidBlock(x, y-1))
				{
					y--;
					continue;
				}
			}
			break;
		}
		
		lvl.SetBlockFromColor(x, y, new Color32(0, 0, 201, 0));
	}
	
	void PlaceTeleBlock()
	{
		LevelScript lvl = LevelScript.Instance;
		
		int x = (int)(teleblockPos.x + offset.x);
		int y = (int)(teleblockPos.y + offset.y);
			
		while(lvl.IsLegal(x, y))
		{
			if(lvl.IsLegal(x, y-1))
			{
				if(!lvl.BlockIsPlatform(x, y-1) && !lvl.GetSolidBlock(x, y-1))
				{
					y--;
					continue;
				}
			}
			break;
		}
		
		lvl.SetBlockFromColor(x, y, new Color32(240, 0, 240, 0));
		teleblockPos = new Vector2(x, y);
	
		// Points the teleport block at the checkpoint, the same spot CloseRoom set as respawn.
		lvl.GetBlockObject(x, y).GetComponent<TeleportBlockScript>().targetPos = checkPointPos + offset;
	}
}
