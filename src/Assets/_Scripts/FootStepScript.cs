/*
 * Plays a boss step sound whenever the object lands on a solid or platform block.
 */
using UnityEngine;

public class FootStepScript : MonoBehaviour {
    private bool onGround;
    private Transform tf;
    private float offsetY = -0.5f;

    private bool first = true;

    void Start() {
        tf = transform;
    }

    void Update() {
        // Adding 0.5 rounds to the block grid, and offsetY probes the block below; the first
        // contact is silent.
        int x = (int)(tf.position.x + 0.5f);
        int y = (int)(tf.position.y + 0.5f + offsetY);

        if (LevelScript.Instance.IsLegal(x, y) 
            && (LevelScript.Instance.GetSolidBlock(x, y) || LevelScript.Instance.BlockIsPlatform(x, y))) {

            if (onGround == false && !first) {
                GameHandler.Instance.PlayClip(Clip.BOSSTEP, true);
            }

            onGround = true;

            first = false;
        } else {
            onGround = false;
        }
    }
}
