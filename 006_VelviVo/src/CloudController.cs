/*
 * Fades and turns one cloud sprite toward the active camera. Start takes its tint from the root
 * CloudManager with zero alpha and gives the parent a random roll. Update runs once the
 * battlefield has loaded and the sprite is visible to some camera. It then turns the cloud to face
 * the camera and sets alpha from the squared camera distance.
 */
using UnityEngine;
using Photon;
using Dravinix;

public class CloudController : MonoBehaviour
{

    public SpriteRenderer CloudSprite;
    private const float MaxAlpha = 0.9f;
    private Transform _camTrans;
    public CloudManager Manager;

    private float _distance;
    private float _alpha;
    /// <summary>
    /// The three limits are squared distances, compared against sqrMagnitude so no square root is
    /// needed; ShowDis &gt; StandDis &gt; UnShowDis must hold.
    /// </summary>
    private const int ShowDis = 9000000;      //3000 * 3000;
    private const int StandDis = 4000000;     //2000 * 2000;
    private const int UnShowDis = 250000;     //500 * 500;
    private Vector3 _position;

    private void OnValidate()
    {
        CloudSprite = transform.GetComponent<SpriteRenderer>();
        Manager = transform.root.GetComponent<CloudManager>();
    }

    private void Start()
    {
        if (CloudSprite == null)
        {
            CloudSprite = transform.GetComponent<SpriteRenderer>();
        }
        if (Manager == null)
        {
            Manager = transform.root.GetComponent<CloudManager>();
        }
        // Manager must exist on the root, as CloudColor is read without a null check; CloudManager
        // sets it in Awake, which Unity runs before Start for objects loaded together.
        _color = Manager.CloudColor;
        _color.a = 0;
        CloudSprite.color = _color;
        transform.parent.Rotate(0.0f, 0.0f, Random.value * 360.0f);
    }
    Color _color = new Color(1, 1, 1, 1);

    void Update()
    {
        if (!MonoSingletonAC<GameRoomMgr>.Inst.FinishLoadBattlefield)
        {
            return;
        }
        if (!CloudSprite.isVisible)
        {
            return;
        }

        // CurrentCamera is preferred; Camera.main is used when the manager is missing or has no
        // camera.
        if (CameraManager.Exist() && CameraManager.Inst.CurrentCamera != null)
        {
            _camTrans = CameraManager.Inst.CurrentCamera.transform;
        }
        else
        {
            _camTrans = Camera.main.transform;
        }

        if (_camTrans)
        {
            _position = _camTrans.position;
            _distance = (transform.position - _position).sqrMagnitude;
            transform.LookAt(_position);
            if (_distance > ShowDis)
            {
                _alpha = 0;
            }
            else if (_distance > StandDis)
            {
                // Linear fade across the band: a squared distance of 6,500,000 gives 1 - 2,500,000
                // / 5,000,000 = 0.5.
                _alpha = 1 - (_distance - StandDis) / (ShowDis - StandDis);
            }
            else if (_distance > UnShowDis)
            {
                _alpha = 1;
            }
            else if (_distance <= UnShowDis)
            {
                // Very close clouds also fade: 125,000 gives 0.5, falling to 0 at the camera.
                _alpha = _distance / UnShowDis;
            }

            if (CloudSprite.enabled)
            {
                _color.a = Mathf.Clamp01(_alpha);
                // Scaling by MaxAlpha keeps every cloud at or below 0.9 opacity.
                _color.a *= MaxAlpha;
                CloudSprite.color = _color;
            }

        }
    }
}
