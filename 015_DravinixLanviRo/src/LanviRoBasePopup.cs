/*
 * Close destroys the popup, invokes OnClose and destroys the mask given to SetPopupBg, but does
 * nothing while CanClose is false; Destroy is deferred, so OnClose still runs on a live object.
 */
using System;
using UnityEngine;

namespace Dravinix.LanviRo
{
    public class LanviRoBasePopup : MonoBehaviour
    {
        public bool CanClose = true;
        
        private GameObject _popupBg;
        
        public void SetPopupBg(GameObject bg)
        {
            _popupBg = bg;
        }

        public Action OnClose;
        
        public void Close()
        {
            if(CanClose)
            {
                Destroy(this.gameObject);
                this.OnClose?.Invoke();
                if (_popupBg)
                {
                    Destroy(_popupBg.gameObject);
                }
            }
        }
    }
}
