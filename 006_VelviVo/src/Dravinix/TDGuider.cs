/*
 * Reports fight-tutorial progress to game analytics. CompleteFightTutorialState maps each tracked
 * FightTutorialState to a numbered label and sends it as a tutorial step under TutorialStage.Diff.
 */
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class TDGuider
    {
        public static void CompleteFightTutorialState(FightTutorialState state)
        {
            try
            {
                // States with no case leave the label empty, and nothing is sent for them.
                var step = string.Empty;
                switch (state)
                {
                    case FightTutorialState.a00_Init:
                        step = "01.欢迎新飞行员等提示信息";
                        break;
                    case FightTutorialState.b02_ConfirmChooseControl:
                        // One state, two labels: the one sent depends on the stored control choice
                        // for GameMode.Normal, giving label 02 when true and 06 when false.
                        step = ProfileMgr.LocalUserProfile.GetBattleRealControlPad(GameMode.Normal)
                            ? "02.选择虚拟摇杆点确定"
                            : "06.选择重力感应";
                        break;
                    case FightTutorialState.d02_FlyToLeft:
                        step = "03.左滑手柄向左飞";
                        break;
                    case FightTutorialState.d03_FlyToRight:
                        step = "04.右滑手柄向右飞";
                        break;
                    case FightTutorialState.d04_FlyUpOrDown:
                        step = "05.上滑手柄向上飞";
                        break;
                    case FightTutorialState.c02_Calibrate:
                        step = "08.完成校准";
                        break;
                    case FightTutorialState.c04_LeftTilt:
                        step = "09.左倾设备向左飞";
                        break;
                    case FightTutorialState.c05_RightTilt:
                        step = "10.右倾设备向右飞";
                        break;
                    case FightTutorialState.e02_LeftRoll:
                        step = "11.向左横滚机动";
                        break;
                    case FightTutorialState.e03_RightRoll:
                        step = "12.向右横滚机动";
                        break;
                    case FightTutorialState.e05_FlipFlop:
                        step = "13.向下后滚翻";
                        break;
                    case FightTutorialState.e07_FireMissile:
                        step = "14.发射导弹";
                        break;
                    case FightTutorialState.e08_FireCannon:
                        step = "15.发射机炮";
                        break;
                    case FightTutorialState.e15_DestroyEnemyComplete:
                        step = "16.击落敌机";
                        break;
                    case FightTutorialState.e16_ComeBackToHangar:
                        step = "17.回到机库";
                        // Reaching the hangar also sets the analytics level to 1, before the step
                        // itself is sent.
                        GA.GameAnalysis.SetLevel(1);
                        
                        break;
                }
                if (!string.IsNullOrEmpty(step))
                {
                    GA.GameAnalysis.GA_TutorialStep(TutorialStage.Diff, step);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the profile or analytics calls is caught here and only its
                // stack trace is logged, so the caller never sees it.
                Debugger.LogError(ex.StackTrace);
            }
        }
    }
}
