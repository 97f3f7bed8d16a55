/*
 * Shows one logged-in device with its name and login time, and marks the row for this device. For
 * any other device, the user can sign it out after confirming in a popup.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LoginDeviceItem : MonoBehaviour
    {
        public Text NameText;

        public Text TimeText;


        public GameObject SelfDeviceText;

        public Button ExitButton;

        public bool IsDelete { get; private set; }

        private LoginDeviceInfo _info;
        

        private void Awake()
        {
            ExitButton.onClick.AddListener(OnTapExit);
        }

        public void UpdateItem(LoginDeviceInfo info)
        {
            _info = info;
            NameText.text = info.DeviceName;
            TimeText.text = LanguageMgr.GetAddColonValue("LoginTime")  + TimeUtils.ConvertTimestampToLocalDateTime(info.LoginTime).ToString("yyyy/MM/dd HH:mm:ss");
            gameObject.SetActive(true);

            
            var deviceId = SystemInfo.deviceUniqueIdentifier;
            // Devices match by comparing DeviceId with SystemInfo.deviceUniqueIdentifier; the
            // matching row shows the self label and hides the exit button.
            SelfDeviceText.SetActive(info.DeviceId == deviceId);
            ExitButton.gameObject.SetActive(info.DeviceId != deviceId);
        }

        private async void OnTapExit()
        {
            var box = await LanviRoBasePage.ShowPop<LanviRoMessageBox>();
            box.Show(LanguageMgr.GetValue("QuitLogin"),LanguageMgr.GetValue("QuitLoginConfirmMsg",OneSDKAccountMgr.GetNickNameOrPhoneOrEmail()));
            // The removal runs only when the popup's OK action fires. On success the row is
            // destroyed and IsDelete is set; on failure the row stays and the error is shown.
            box.OnActionOk = UniTask.Action(async () =>
            {
                var result= await OneSDKMgr.Inst.RemoveLoginDevice(_info.DeviceId);
                if (result.Successful)
                {
                    Destroy(gameObject);
                    IsDelete = true;
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue("RemoveSuccess"));
                }
                else
                {
                    LanviRoBasePage.ErrTips(result);
                }
            });
        }
    }
}
