/*
 * Handles the Escape/back key. Input is ignored while a BattleManager exists whose over page is
 * not ready. Otherwise OneSDKBinding.Exit gets the first chance, and a quit dialog calling
 * Utils.QuitGame is shown only when Exit returns false.
 */
using UnityEngine;

using Dravinix;
using Dravinix.EngineCompatible;
using Dravinix.OneSDK;


public class Back : MonoBehaviour
{
    private void Update()
    {
        if (MonoSingleton<BattleManager>.Exist() && !MonoSingleton<BattleManager>.Inst.OverPageReady) return;

        if (EngineCompatible.BackButtonLeavesApp && Input.GetKeyDown(KeyCode.Escape))
        {
            if (OneSDKBinding.Exit()) return;
            VelviVo.DialogPage.Show("Quit", "ExitInfo", string.Empty, "Cancel", null, "Quit", Utils.QuitGame, true, true, null, "H_BTN_Red_S");
        }
    }
}
