/*
 * A MonoBehaviour with no members or callbacks.
 */
using UnityEngine;

public class TimeWatcher : MonoBehaviour
{
}
