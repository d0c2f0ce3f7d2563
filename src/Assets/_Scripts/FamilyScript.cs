/*
 * Spawns members of one creature family. CreateMember instantiates the prefab at a position,
 * applies the family faction, registers the creature with GameHandler and, for creatures marked
 * randomEnemy, equips random parts. GiveParts walks the creature's part spots and asks
 * PickBodyPart for a weighted random entry from partPool. PickBodyPart marks entries as used and
 * records in the shared setMat field the palette that GiveParts applies at the end.
 */
using UnityEngine;

public class FamilyScript : MonoBehaviour {
	public GameObject prefab;
	public Color32 color;
    public Faction faction = Faction.ENEMIES;
    public Material defaultPalette;

    /// <summary>
    /// One weighted choice in the pool; a onePerCreature entry is skipped once it has been picked
    /// for the current creature, and its palette, when set, replaces the creature's palette.
    /// </summary>
    [System.Serializable]
    public class PartPoolEntry {
        public GameObject part;
        [HideInInspector]
        public bool isUsed;
        public bool onePerCreature;
        public float occurence = 1f;
        public Material palette;
    }

    public PartPoolEntry[] partPool;

    private Material setMat;

	public GameObject CreateMember(Vector2 pos) {
		GameObject member = (GameObject)Instantiate(prefab, pos, Quaternion.identity);

		member.GetComponent<DynamicObject> ().SetFaction((int)faction);

        CreatureScript scr = member.GetComponent<CreatureScript>();

        GameHandler.Instance.AddCreature(scr);

        if(scr.randomEnemy) {
            GiveParts(scr);
        }

        return member;
	}

    void GiveParts(CreatureScript creature) {
        foreach (var partPoolEntry in partPool) {
            // Used flags are cleared for each creature, so onePerCreature limits apply within a
            // single creature.
            partPoolEntry.isUsed = false;
        }

        GameObject lastPart = null;

        setMat = defaultPalette;

        for (int i = 0; i < creature.partSpots.Length; i++) {
            GameObject partPref = null;

            // A LEG spot that follows a LEG spot, or a SHOULDER that follows a SHOULDER, reuses
            // the previous part so that pairs match; lastPart is null at i = 0, so partSpots[i -
            // 1] is never read there.
            if (lastPart != null && creature.partSpots[i].type == BoneType.LEG && 
			                                 creature.partSpots[i - 1].type == BoneType.LEG) {
				partPref = lastPart;
			} else if (lastPart != null && creature.partSpots[i].type == BoneType.SHOULDER && 
			                             					creature.partSpots[i - 1].type == BoneType.SHOULDER) {
                partPref = lastPart;
            } else {
                partPref = PickBodyPart(creature.partSpots[i]);
			}
			lastPart = partPref;
            // An empty spot also leaves lastPart null, so the next spot picks afresh.
            if (partPref == null) {
                continue;
            }

            // The prefab name is copied back because Instantiate adds a clone suffix to the new
            // object's name.
            string setName = partPref.name;
            BodyPartScript setPart = ((GameObject)Instantiate (partPref)).GetComponent<BodyPartScript>();
            setPart.gameObject.name = setName;
            setPart.AttachWithSA (creature, i);
        }

        // The palette of the last picked entry that had one wins; otherwise defaultPalette is
        // used.
        creature.SetPalette (setMat);
    }

    private GameObject PickBodyPart(PartSpot partSpot) {
        int[] possibleParts = new int[partPool.Length];
        int possibleCount = 0;

        // Add the parts to the list of possible parts
        for (int i = 0; i < partPool.Length; i++) {
            if (partPool [i].isUsed && partPool [i].onePerCreature) {
                continue;
            }

            if (partPool[i].part.GetComponent<BodyPartScript>().FitsOn(partSpot.type)) {
                possibleParts[possibleCount] = i;
                possibleCount++;
            }
        }

        if (possibleCount == 0) {
            return null;
        }

        // Count the entire occurence value
        float allOccurences = 0f;

        for (int i = 0; i < possibleCount; i++) {
            if (partPool [possibleParts [i]].isUsed && partPool [possibleParts [i]].onePerCreature) {
                continue;
            }

            allOccurences += partPool[possibleParts[i]].occurence;
        }

        // Pick one at random based on their occurence values
        float currentOccurence = 0f;
        // Walks the cumulative weights until they reach the random goal, e.g. weights 1, 2 and 1
        // give a total of 4, and a goal of 2.5 stops at the second entry, whose running sum is 3.
        float goal = Random.Range(0f, allOccurences);
        int criteriaMet;

        for (criteriaMet = 0; criteriaMet < possibleCount; criteriaMet++) {
            if (partPool [possibleParts [criteriaMet]].isUsed && partPool [possibleParts [criteriaMet]].onePerCreature) {
                continue;
            }

            currentOccurence += partPool[possibleParts[criteriaMet]].occurence;
            if (currentOccurence >= goal) {
                break;
            }
        }

        if (partPool [possibleParts [criteriaMet]].palette != null) {
            setMat = partPool [possibleParts [criteriaMet]].palette;
        }

        partPool [possibleParts [criteriaMet]].isUsed = true;

        return partPool[possibleParts[criteriaMet]].part;
    }
}
