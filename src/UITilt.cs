/*
 * Tilts and shifts a RectTransform toward the mouse pointer, measuring the pointer's offset from
 * the screen centre in units of screen width. When chto is set, Start quadruples the position
 * offset. Update then adds the motion to the rotation and position recorded in Start, and four
 * RawImages scroll their UV rects along chtoDir.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITilt : MonoBehaviour {

	public float tilt = 10.0f;
	public float tiltRot = 10.0f;
	public RectTransform target;

	/// <summary>
	/// Rest rotation and position captured in Start; only the chto branch reads them.
	/// </summary>
	private Quaternion r;
	private Vector3 p;
	
	public bool chto = false;
	public RawImage[] chtoRaw;
	public Vector2 chtoDir;
	public float chtoSpeed;

	public void Start() {
		if ( target == null )
			target = GetComponent<RectTransform>();

		r = target.localRotation;
		p = target.localPosition;

		if (chto) {

			// Only the position offset grows; tiltRot is left as it is.
			tilt *= 4;
			
		}
	}
	
	private void Update() {

		if (chto) {

			var uv = chtoRaw[0].uvRect;
			// The offset grows with Time.time, so each image scrolls at chtoSpeed per second along
			// chtoDir; chtoRaw needs at least four entries.
			uv.position = new Vector2(chtoDir.x * chtoSpeed * Time.time, chtoDir.y * chtoSpeed * Time.time);
			chtoRaw[0].uvRect = uv;

			uv = chtoRaw[1].uvRect;
			uv.position = new Vector2(chtoDir.x * chtoSpeed * Time.time, chtoDir.y * chtoSpeed * Time.time);
			chtoRaw[1].uvRect = uv;

			uv = chtoRaw[2].uvRect;
			uv.position = new Vector2(chtoDir.x * chtoSpeed * Time.time, chtoDir.y * chtoSpeed * Time.time);
			chtoRaw[2].uvRect = uv;

			uv = chtoRaw[3].uvRect;
			uv.position = new Vector2(chtoDir.x * chtoSpeed * Time.time, chtoDir.y * chtoSpeed * Time.time);
			chtoRaw[3].uvRect = uv;

		}


		// current - half screen / screen width
		Vector2 curr = Input.mousePosition;
		Vector2 halfScreen = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// On a 1920 by 1080 screen, a pointer at (1440, 540) gives cip (0.25, 0). With tilt 10,
		// that shifts the target by -2.5 on x and turns it -2.5 degrees about y.
		Vector2 cip = (curr - halfScreen) / Screen.width;

		float x = cip.y * tilt;
		float y = - cip.x * tilt;

		float rx = cip.y * tiltRot;
		float ry = - cip.x * tiltRot;

		if (!chto) {

			// Without chto, these values replace the rest pose instead of adding to it.
			target.localRotation = Quaternion.Euler(rx, ry, 0);
			target.localPosition = new Vector3(y, -x, 0);

		} else {

			target.localRotation = r * Quaternion.Euler(rx, ry, 0);
			target.localPosition = p + new Vector3(y, -x, 0);
		}
	}

}
