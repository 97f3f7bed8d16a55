/*
 * Shows or hides this GameObject from a bound boolean, but keeps it shown for at least
 * KeepStayDuration seconds after it was switched on. An early hide is delayed through a scheduled
 * Deactive call.
 */
using UIBinding;
using UnityEngine;

public class KeepStayActiveBinding : BooleanBinding
{
    public float KeepStayDuration = 2f;

    private float _lastActiveTime = 0;

    protected override void ApplyNewValue(bool newValue)
    {
        if (!gameObject.activeSelf & newValue)
        {
            _lastActiveTime = Time.time;
        }
        if (gameObject.activeSelf && !newValue && Time.time - _lastActiveTime < KeepStayDuration)
        {
            // For example, with a duration of 2, a show at time 10 and false arriving at 10.5,
            // Deactive runs 1.5 seconds later.
            Invoke("Deactive", KeepStayDuration - (Time.time - _lastActiveTime));
        }
        else
        {
            CancelInvoke("Deactive");
            gameObject.SetActive(newValue);
        }
    }

    private void Deactive()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        CancelInvoke("Deactive");
    }
}
