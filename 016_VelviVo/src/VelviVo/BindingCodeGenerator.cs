/*
 * Component holding only an isPublic flag set in the Inspector.
 */
using UnityEngine;

namespace VelviVo
{
    public class BindingCodeGenerator : MonoBehaviour
    {
        public bool isPublic;
    }
}
