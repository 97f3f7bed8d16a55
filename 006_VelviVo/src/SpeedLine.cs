/*
 * Animates one streak of the speed-line effect. BeginMove places the sprite at a random local
 * offset from its parent and resets its fade. Update then fades it in and slides it along its
 * local x axis for the given time. When that time runs out, the streak restarts while isActive is
 * true and otherwise deactivates its GameObject. Each frame its x rotation is also set from its
 * offset.
 */
using UnityEngine;

public class SpeedLine : MonoBehaviour {
    public float speed = 100;
    public Color color = Color.white;
    public float gene = 1;
    public int width = 20;
    public float beginPosXMin = 20;
    public float beginPosxMax = 45;
    public float beginPosZMin = 200;
    public float beginPosZMax = 230;
    public int colorGene = 1;
    public float alphaRadio = 0.8f;

    private SpriteRenderer spriteRender;
    private Transform myTransform;
    private float moveTime;
    private float currentMoveTime;
    public bool isActive = false;
    public Transform targetTrans;
    private Vector3 localEulerAngles = Vector3.zero;

    void Awake()
    {
        myTransform = transform;
        targetTrans = myTransform.parent;
        spriteRender = GetComponent<SpriteRenderer>();
        localEulerAngles = myTransform.localEulerAngles;
    }

    void Update()
    {
        var posOri = myTransform.localPosition;
        // Angle of the offset from the x axis in the xy plane. The two vectors share x, so it
        // stays within 0–90; for example, (10, 10) gives 45.
        var angle = Vector3.Angle(new Vector3(posOri.x, 0, 0), new Vector3(posOri.x, posOri.y, 0));
        localEulerAngles.x = angle;
        myTransform.localEulerAngles = localEulerAngles;
        if (currentMoveTime < moveTime)
        {
            // Fades in at colorGene per second, then is scaled by alphaRadio every frame, so the
            // alpha settles below full opacity.
            color.a = Mathf.Clamp01(color.a + Time.deltaTime * colorGene);
            color.a *= alphaRadio;
            SetColor(color);
            currentMoveTime += Time.deltaTime;

            myTransform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));
        }
        else
        {
            if (isActive)
            {
                BeginMove(moveTime);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    void SetColor(Color newCol)
    {
        spriteRender.color = newCol;
    }

    public void BeginMove(float time)
    {
        color.a = 0f;

        // Random point on a sphere of radius 45 * gene. If it lands within width of the centre on
        // both x and y, x is pushed out to ±[beginPosXMin, beginPosxMax), and z is always replaced
        // with a random depth.
        var pos = Random.onUnitSphere * 45 * gene;
        if (Mathf.Abs(pos.x) < width && Mathf.Abs(pos.y) < width)
        {
            pos.x = Random.Range(beginPosXMin, beginPosxMax);
            if (Random.value > 0.5)
            {
                pos.x *= -1;
            }
        }

        pos.z = Random.Range(beginPosZMin, beginPosZMax);

        myTransform.localPosition = pos;
        moveTime = time;
        currentMoveTime = 0;
        SetColor(color);
    }
}
