/*
 * Starts the user agreement check on Awake, without waiting for it to finish.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Dravinix
{
    public class CheckUserAgreement : MonoBehaviour
    {
        private void Awake() => UserAgreementMgr.CheckUserAgreement().Forget();
    }
}
