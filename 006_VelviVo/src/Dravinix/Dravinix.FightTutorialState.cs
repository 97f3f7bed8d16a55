/*
 * Tutorial steps are numbered in blocks: the a steps from 0, b from 200, c from 301, d from 401
 * and e from 500. A member with no value takes the previous one plus one, so a03 is 103 and e16 is
 * 515.
 */
namespace Dravinix
{
    public enum FightTutorialState
    {
        a00_Init,
        a01_Welcome,
        a02_FollowMe = 102,
        a03_IntroPlane ,

        b01_ChooseControl = 200,
        b02_ConfirmChooseControl,

        c01_SelectGravityMode = 301,
        c02_Calibrate,
        c03_CalibrateComplete,
        c04_LeftTilt,
        c05_RightTilt,

        d01_SelectControlPadMode = 401,
        d02_FlyToLeft,
        d03_FlyToRight,
        d04_FlyUpOrDown,
        d05_FlyComplete,

        e01_IntroRoll = 500,
        e02_LeftRoll,
        e03_RightRoll,
        e04_RollComplete,
        e05_FlipFlop,
        e06_FlipFlopComplete,
        e07_FireMissile,
        e08_FireCannon,
        e09_FireWeaponComplete,
        e10_ResetPlayerPos,
        e11_RemoveControl,
        e12_CreateNPC,
        e13_AutoLock,
        e14_ShowWeapon,
        e15_DestroyEnemyComplete,
        e16_ComeBackToHangar,
        // Named by the game's files; not listed above.
        END = 516,
        /// <summary>
        /// c00_None sits at 517, after END and outside the c block.
        /// </summary>
        c00_None = 517,
    }
}
