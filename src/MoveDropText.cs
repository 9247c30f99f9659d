/*
 * Drives a floating text label that rises two units per second and keeps turning to face the main
 * camera each frame. After one second it fades all three stacked TextMesh layers together and
 * destroys itself once every layer is fully transparent. SetRewardText writes one string to all
 * three layers.
 */
using UnityEngine;

public class MoveDropText : MonoBehaviour {

    private Transform mytransform;
    private float timer;
    private TextMesh smallText0; //text on the main object.
    private TextMesh smallText1; //  text on the first child.
    private TextMesh smallText2; //    text on the child of the first child.

    private void Awake() {
        mytransform = transform;

        smallText0 = GetComponent<TextMesh>();
        // The layers are found by position in the hierarchy: the second is on the first child, and
        // the third is on that child's first child. Awake therefore needs both children to exist.
        smallText1 = transform.GetChild(0).GetComponent<TextMesh>().GetComponent<TextMesh>();
        smallText2 = smallText1.transform.GetChild(0).GetComponent<TextMesh>().GetComponent<TextMesh>();
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        timer += Time.deltaTime;

        // Only y changes, by 2 × deltaTime, so the rise is the same at any frame rate.
        mytransform.position = new Vector3(mytransform.position.x, mytransform.position.y + (2f * Time.deltaTime), mytransform.position.z);

        // Alpha drops by deltaTime per frame once the timer passes one second. A layer starting at
        // alpha 1 reaches 0 about one second later.
        if (timer > 1f) {
            smallText0.color = new Color(smallText0.color.r, smallText0.color.g, smallText0.color.b,
                                            smallText0.color.a - Time.deltaTime); 
            smallText1.color = new Color(smallText1.color.r, smallText1.color.g, smallText1.color.b,
                                            smallText1.color.a - Time.deltaTime);
            smallText2.color = new Color(smallText2.color.r, smallText2.color.g, smallText2.color.b,
                                            smallText2.color.a - Time.deltaTime);
        }

        // The label copies the camera's forward and up directions instead of pointing at the
        // camera's position, so it stays flat to the screen.
        mytransform.LookAt(mytransform.position + Camera.main.transform.rotation * Vector3.forward,
                    Camera.main.transform.rotation * Vector3.up);

        // The object is destroyed only when all three alphas are at or below zero.
        if (smallText0.color.a <= 0f) {
            if (smallText1.color.a <= 0f) {
                if (smallText2.color.a <= 0f) {
                    Destroy(gameObject);
                }
            }
        }

	}

    public void SetRewardText(string rew) {

        if (smallText0 != null) {
            smallText0.text = rew;
        }
        if (smallText1 != null) {
            smallText1.text = rew;
        }
        if (smallText2 != null) {
            smallText2.text = rew;
        }
    }
}
