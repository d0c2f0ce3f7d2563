using UnityEngine;

public class InventoryStatsScript : InventoryNaviScript {

	protected GameObject[] partGUIObjects = new GameObject[0];
	protected int itemSelected = -1;
	protected int itemtoAttach;
	protected int partSpotSelected = -1;
	protected Vector3 toAttachTargetPos;
	protected float distanceGUI;
	protected Transform[,] spareAbilitiesEmblems = new Transform[2, 4];

	protected GameObject CreateEmblemOn(Transform parent, Vector3 offset, float scale, GameObject graphic) {
		GameObject emblem = (GameObject)Instantiate(graphic, parent.position + offset, graphic.transform.rotation);
		emblem.transform.parent = parent;
		emblem.transform.localScale = Vector3.one * scale;
		return emblem;
	}

	protected void CreatePartSpots(BodyPartScript bp) {
	}

	protected void MoveItem(MainDirection dir) {
	}

	protected void CleanUpContextGUI() {
	}
}
