/*
 * Angles six tailpipe transforms in response to speed messages: "InUpSpeed" targets 15 degrees and
 * "InAdjustSpeed" targets 0. Listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class TailpipeControl : MonoBehaviour {

    public Transform l1;
    public Transform l2;
    public Transform l3;
    public Transform r1;
    public Transform r2;
    public Transform r3;

    private float velocity;

    private float tempAngle;
    public float tempTailpipeAngle;
    private float tailpipeAngle = 15f;
    private void Awake()
    {
        Messenger.AddListener("InUpSpeed", UpSpeed);
        Messenger.AddListener("InAdjustSpeed", AdjustSpeed);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("InUpSpeed", UpSpeed);
        Messenger.RemoveListener("InAdjustSpeed", AdjustSpeed);
    }
    private void TailpipeAnim()
    {
        // Runs only from the message handlers, so each message advances a single SmoothDampAngle
        // step toward the target rather than animating over frames.
        tempAngle = Mathf.SmoothDampAngle(tempAngle, tempTailpipeAngle, ref velocity, 0.2f);
        if(l1 != null)
            l1.localEulerAngles = new Vector3(-tempAngle, 0, 0);
        if(r1 != null)
            r1.localEulerAngles = new Vector3(-tempAngle, 0, 0);

        // Both 1 transforms pitch alike, while the 2 and 3 pairs yaw in mirrored directions per
        // side; missing transforms are skipped.
        if(l2 != null)
            l2.localEulerAngles = new Vector3(0, -tempAngle, 0);
        if(r2 != null)
            r2.localEulerAngles = new Vector3(0, tempAngle, 0);

        if(l3 != null)
            l3.localEulerAngles = new Vector3(0, tempAngle, 0);
        if(r3 != null)
            r3.localEulerAngles = new Vector3(0, -tempAngle, 0);
    }
    private void AdjustSpeed()
    {
        tempTailpipeAngle = 0;
        TailpipeAnim();
    }
    private void UpSpeed()
    {
        tempTailpipeAngle = tailpipeAngle;
        TailpipeAnim();
    }

}
