/*
 * Privacy tab that lists Android permissions with their granted state. Each row opens the app's
 * system settings page. OnBringIn sets the parent's back action and refreshes the rows.
 * OnApplicationPause refreshes them again on resume, so changes made in system settings show up.
 * One row is taken from ItemList by index for each entry in privacyList.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.Android;

    using Dravinix;

    /// <summary>
    /// One permission row. Clicking it opens the app-details screen in Android system settings.
    /// </summary>
    public class PrivacySettingItem : UIBinding.ItemContext
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string OpenTxt
        {
            get => _privateOpenTxtProperty.GetValue();
            set => _privateOpenTxtProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateOpenTxtProperty = new UIBinding.Property<string>();

        public override void Click()
        {
            // Gets the current Unity activity through JNI and builds a package URI from its
            // package name. It then starts an APPLICATION_DETAILS_SETTINGS intent with the default
            // category. The using blocks release each Java reference afterwards.
            using (AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                var packageName = currentActivity.Call<string>("getPackageName");
                using (var uriClass = new AndroidJavaClass("android.net.Uri"))
                using (AndroidJavaObject uriObject =
                       uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
                using (var intentObject = new AndroidJavaObject(
                           "android.content.Intent",
                           "android.settings.APPLICATION_DETAILS_SETTINGS",
                           uriObject))
                {
                    intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    intentObject.Call<AndroidJavaObject>("setFlags", 0x10000000);
                    currentActivity.Call("startActivity", intentObject);
                }
            }
        }
    }

    public class Setting_Privacy : AbstractPage
    {
        private readonly UIBinding.Collection<PrivacySettingItem> _privateItemList = new UIBinding.Collection<PrivacySettingItem>();

        public UIBinding.Collection<PrivacySettingItem> ItemList => _privateItemList;

        /// <summary>
        /// Each permission name also serves as the localization key for its row title.
        /// </summary>
        private string[] privacyList =
        {
            Permission.ExternalStorageWrite
        };

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            PopPage_SettingPage parent = ParentPage as PopPage_SettingPage;
            parent.SetFuncBack(() =>
            {
                parent.OnBringIn();
            });

            UpdatePermissionState();
        }

        private void UpdatePermissionState()
        {
            for (int i = 0; i < privacyList.Length; i++)
            {
                // Rows are fetched by the same index as privacyList, so the row order follows this
                // array.
                var item = UIBinding.UIBindingHelper.GetItem<PrivacySettingItem>(i, ItemList);
                item.Title = LanguageManager.GetValue(privacyList[i]);
                // Shows the open text in green when the permission is granted and the closed text
                // in grey otherwise.
                item.OpenTxt = Permission.HasUserAuthorizedPermission(privacyList[i])
                    ? "<color=#53F853FF>" + LanguageManager.GetValue("PermissionOpen") + "</color>"
                    : "<color=#C2C2C2FF>" + LanguageManager.GetValue("PermissionClose") + "</color>";
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Refreshes when the app resumes, e.g. on returning from the system settings screen.
            if (!pauseStatus)
            {
                UpdatePermissionState();
            }
        }
    }
}
