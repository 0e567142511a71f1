/*
 * Drives one of two sphere roles on a gravity-free Rigidbody, chosen by isBigSphere. The big
 * sphere follows the mouse and uses trigger enter and exit to keep a list of saturated text
 * colours from overlapping objects, fading its own text toward their average and growing or
 * shrinking through DOTween. Small spheres wander in random directions, are pulled toward
 * bigSphere inside magnetRadius, and after a delayed distance check are pushed away for
 * releaseTime. FixedUpdate runs the role's movement and then clamps the position to the bounds
 * rectangle, relying on Start having set rb, cam and the big sphere's stored scales.
 */
using UnityEngine;
using TMPro;
using Cysharp.Threading.Tasks;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody))]
public class SphereController : MonoBehaviour
{
    [Header("Role")]
    public bool isBigSphere = false;
    public Transform bigSphere;

    [Header("Movement")]
    public float moveSpeed = 2f;
    public float changeDirTime = 2f;

    [Header("Magnet")]
    public float magnetRadius = 5f;
    public float magnetStrength = 3f;

    [Header("Release")]
    public float releaseDistance = 1.2f;
    public float releaseForce = 4f;
    public float releaseTime = 1f;

    [Header("Bounds")]
    public Vector2 boundsX = new Vector2(-10f, 10f);
    public Vector2 boundsY = new Vector2(-5f, 5f);

    private Rigidbody rb;
    private Vector3 direction;
    private float timer;
    private bool isReleasing;
    private bool isWaitingRelease;
    private float releaseTimer;
    private Camera cam;
    private TextMeshPro bigTMP;
    private int absorbedCount;
    private Color accumulatedColor = Color.white;

    private System.Collections.Generic.List<Color> insideColors = new System.Collections.Generic.List<Color>();

    /// <summary>
    /// Entries 0 and 1 are rescaled on every trigger entry and exit of the big sphere, so the array
    /// needs at least two elements there.
    /// </summary>
    public TextMeshPro[] ppp;

    /// <summary>
    /// Target scales for the big sphere and its texts; each trigger entry multiplies them by 1.12
    /// before tweening toward them.
    /// </summary>
    private Vector3 scale;
    private Vector3 scaleText;
    private void Start(){
        rb = GetComponent<Rigidbody>();
        rb.useGravity = false;
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        cam = Camera.main;
        if(!isBigSphere) PickNewDirection();
        if (isBigSphere)
        {
            scale = transform.localScale;
            scaleText = GetComponentInChildren<TextMeshPro>().transform.localScale;
            // Five divisions by 1.12 shrink the text target by about 1.762, so five entries at
            // ×1.12 bring it back to its scene size.
            scaleText /= 1.12f; scaleText /= 1.12f; scaleText /= 1.12f; scaleText /= 1.12f; scaleText /= 1.12f;
            // A zero-length tween hides the child text at once.
            GetComponentInChildren<TextMeshPro>().transform.DOScale(Vector2.zero, 0.0f).SetEase(Ease.InExpo);
            bigTMP = GetComponentInChildren<TextMeshPro>();
            accumulatedColor = bigTMP.color;
            absorbedCount = 0;
            insideColors.Clear();
        }
    }
    private void FixedUpdate() {
        if (isBigSphere)
        {
            BigSphereMovement();
        }
        else
        {
            SmallSphereMovement();
        }
        ClampPosition();
    }

    // ================== BIG SPHERE ==================
    private void BigSphereMovement()
    {
        if (cam == null) return;

        Vector3 screen = Input.mousePosition;
        // Depth from the camera to the sphere's z, so the cursor is projected onto the plane the
        // sphere moves in.
        screen.z = Mathf.Abs(cam.transform.position.z - transform.position.z);

        Vector3 world = cam.ScreenToWorldPoint(screen);
        Vector3 dir = world - transform.position;
        dir.z = 0f;

        // Velocity grows with the offset, so the sphere slows as it nears the cursor: 3 units away
        // at moveSpeed 2 gives 6 units per second.
        rb.linearVelocity = dir * moveSpeed;
    }

    // ================== SMALL SPHERE ==================
    private async void SmallSphereMovement()
    {
        // FixedUpdate does not await this, so a step paused at the release delay keeps running
        // alongside later steps.
        if(bigSphere == null) return;
        timer += Time.fixedDeltaTime;
        if(timer>=changeDirTime){ PickNewDirection(); timer=0f; }

        Vector3 move = direction * moveSpeed;
        Vector3 toBig = bigSphere.position - transform.position;
        float distance = toBig.magnitude;
        Vector3 dirToBig = toBig.normalized;

        // While releasing, wandering and magnet are ignored and the sphere moves straight away
        // from bigSphere at releaseForce until releaseTimer runs out.
        if(isReleasing){
            releaseTimer -= Time.fixedDeltaTime;
            move = -dirToBig * releaseForce;
            if(releaseTimer<=0) isReleasing=false;
            rb.linearVelocity=move;
            return;
        }
        // Magnet
        if(distance<magnetRadius){
            // With magnetRadius 5 and distance 2, t is 0.6, so the move blends 24% toward a pull
            // of moveSpeed × magnetStrength (6 with defaults).
            float t = 1f - (distance/magnetRadius);
            Vector3 magnetMove = dirToBig*moveSpeed*magnetStrength;
            move = Vector3.Lerp(move,magnetMove,t*0.4f);
        }

        // The release only starts after a wait of twice releaseTime, one wait at a time, and only
        // if the piece is still within releaseDistance when it ends.
        if(distance<releaseDistance && !isWaitingRelease){
            isWaitingRelease=true;
            await UniTask.Delay(System.TimeSpan.FromSeconds(releaseTime*2));
            isWaitingRelease=false;
            if((bigSphere.position-transform.position).magnitude>releaseDistance) return;
            isReleasing=true;
            releaseTimer=releaseTime;
        }

        rb.linearVelocity=move;
    }

    private void AbsorbColor(Color newColor)
    {
        // Promediado progresivo
        accumulatedColor = (accumulatedColor*absorbedCount + newColor)/(absorbedCount+1);
        absorbedCount++;

        LerpColorTMP(bigTMP, accumulatedColor, 0.2f);
    }

    /// <summary>
    /// Advances t by the frame's share of time on each frame, then sets the exact target in case
    /// the last step overshot 1.
    /// </summary>
    private async UniTask LerpColorTMP(TextMeshPro tmp, Color target, float time)
    {
        Color start = tmp.color;
        float t = 0f;
        while(t<1f)
        {
            t += Time.deltaTime/time;
            tmp.color = Color.Lerp(start,target,t);
            await UniTask.Yield();
        }
        tmp.color = target;
    }

    private void AddColor(Color newColor)
    {
        // The saturated form is stored so RemoveColor can find the same value later.
        newColor = ForceColorful(newColor);
        insideColors.Add(newColor);
        RecalculateAccumulatedColor();
    }
    private void RemoveColor(Color oldColor)
    {
        // Removes the first entry equal to the colour's saturated form, as AddColor stored it.
        // Duplicates stay.
        insideColors.Remove(ForceColorful(oldColor));
        RecalculateAccumulatedColor();
    }
    private void RecalculateAccumulatedColor()
    {
        // With no colours inside, the text fades back to white.
        if(insideColors.Count == 0)
        {
            accumulatedColor = Color.white;
        }
        else
        {
            Color sum = Color.black;
            foreach(var c in insideColors)
            {
                sum += c;
            }
            // Plain mean, alpha included: red and blue give (0.5, 0, 0.5, 1).
            accumulatedColor = sum / insideColors.Count;
        }

        LerpColorTMP(bigTMP, accumulatedColor, 0.3f);
    }

    /// <summary>
    /// About 35% of picks take a hue near 0, 35% a hue between 0.5 and 0.65, and the rest any hue,
    /// with 0.25 to 0.4 moved up to 0.4.
    /// </summary>
    private Color GetPreferredColor()
    {
        float hue;
        float roll = Random.value;

        if (roll < 0.35f)
            hue = Random.Range(0f, 0.05f);
        else if (roll < 0.7f)
            hue = Random.Range(0.5f, 0.65f);
        else
        {
            hue = Random.Range(0f, 1f);
            if (hue > 0.25f && hue < 0.4f) hue = 0.4f;
        }

        float saturation = Random.Range(0.4f, 0.7f);
        float value = Random.Range(0.4f, 0.7f);

        Color baseColor = Color.HSVToRGB(hue, saturation, value);

        Color[] extrasColors = new Color[] { new Color32(55, 18, 21, 255), new Color32(85, 93, 105, 255), new Color32(25, 25, 25, 255), new Color32(106, 112, 113, 255), new Color32(102, 117, 150, 255) };
        Color extra = extrasColors[Random.Range(0, extrasColors.Length)];

        float mix = 0.7f;
        // The result sits 70% of the way toward one of five fixed colours, so the random hue only
        // tints it.
        return Color.Lerp(baseColor, extra, mix);
    }

    private Color GetOppositeColor(Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        // Rotates the hue half a turn: 0.2 becomes 0.7, and 0.8 becomes 0.3.
        h = (h + 0.5f) % 1f;
        return Color.HSVToRGB(h, s, v);
    }

    private Color IncreaseSaturation(Color color, float amount)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        s = Mathf.Clamp01(s + amount);
        return Color.HSVToRGB(h,s,v);
    }

    private Color ForceColorful(Color color)
        {
            // A grey reports hue 0, so forcing full saturation turns it into the hue-0 colour at
            // the same value.
            Color.RGBToHSV(color, out float h, out float s, out float v);

            s = 1f;   // máxima saturación
            v = Mathf.Clamp01(v);

            return Color.HSVToRGB(h, s, v);
        }

    // ================== TRIGGERS ==================
    private void OnTriggerEnter(Collider other){
        // Only the big sphere reacts to entries.
        if(!isBigSphere) return;
        TextMeshPro tmp = other.GetComponentInChildren<TextMeshPro>();
        if(tmp!=null)
            AddColor(tmp.color);

            // These scaling lines run on every entry, whether or not a TextMeshPro was found.
            other.transform.DOScale(8,0.4f).SetEase(Ease.OutExpo);
            scale *= 1.12f;
            scaleText *= 1.12f;
            transform.DOScale(scale, 0.4f).SetEase(Ease.OutExpo);
            ppp[0].transform.DOScale(scaleText, 0.4f).SetEase(Ease.OutExpo);
            ppp[1].transform.DOScale(scaleText, 0.4f).SetEase(Ease.OutExpo);
    }

    private void OnTriggerExit(Collider other){
        // A small sphere leaving the object tagged BigSphere gets a new random text colour from
        // GetPreferredColor.
        if(!isBigSphere){
            if(other.CompareTag("BigSphere")){
                TextMeshPro tmp = GetComponentInChildren<TextMeshPro>();
                if(tmp!=null)
                    tmp.color = GetPreferredColor();
            }
            return;
        }
        // The leaving object's current text colour is saturated inside RemoveColor to match the
        // stored entry.
        TextMeshPro small = other.GetComponentInChildren<TextMeshPro>();
        if(small!=null)
            RemoveColor(small.color);

            other.transform.DOScale(12,0.4f).SetEase(Ease.InExpo);
            scale /= 1.1f;
            scaleText /= 1.12f;
            transform.DOScale(scale, 0.6f).SetEase(Ease.InExpo);
            ppp[0].transform.DOScale(Vector2.zero, 0.4f).SetEase(Ease.InExpo);
            ppp[1].transform.DOScale(Vector2.zero, 0.4f).SetEase(Ease.InExpo);
    }

    // ================== UTILS ==================
    private void PickNewDirection(){
        // A random direction in the XY plane; z is cleared before normalising so the length is 1.
        direction = Random.insideUnitSphere;
        direction.z=0f;
        direction.Normalize();
    }

    private void ClampPosition(){
        Vector3 p = transform.position;
        // boundsX.x and boundsY.x are the minimums and .y the maximums; the position is set
        // directly after physics has moved the body.
        p.x = Mathf.Clamp(p.x,boundsX.x,boundsX.y);
        p.y = Mathf.Clamp(p.y,boundsY.x,boundsY.y);
        transform.position=p;
    }

    private void OnDrawGizmosSelected(){
        Gizmos.color=Color.yellow;
        // Draws the bounds rectangle from its midpoint and extent, plus magnet and release radii
        // for small spheres.
        Vector3 center=new Vector3((boundsX.x+boundsX.y)*0.5f,(boundsY.x+boundsY.y)*0.5f,0f);
        Vector3 size=new Vector3(boundsX.y-boundsX.x,boundsY.y-boundsY.x,0f);
        Gizmos.DrawWireCube(center,size);
        if(!isBigSphere){
            Gizmos.color=Color.cyan;
            Gizmos.DrawWireSphere(transform.position,magnetRadius);
            Gizmos.color=Color.red;
            Gizmos.DrawWireSphere(transform.position,releaseDistance);
        }
    }
}
