/*
 * Holds the byte event codes exchanged over Photon and a reverse lookup from code to field name.
 * The static constructor reflects over every public static field and throws on the first repeated
 * byte value, so a code that collides with an existing one fails when the type is initialized.
 * CodeToString formats a known code as its name and number and returns null for unknown codes;
 * PhotonPlugin then falls back to the bare number.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;

namespace Photon
{
    public class PlaneEventCode
    {
        public const byte PlayerJoinBattlefiled = (byte) 0;
        public const byte PlayerLeaveBattlefiled = (byte) 1;
        public const byte SyncPlayerActive = (byte) 3;
        public const byte BattleSceneLoaded = (byte) 4;
        public const byte LoadingSceneUnloaded = (byte) 7;
        public const byte PrepareToRejoinGroup = (byte) 8;
        public const byte UpdateDamageContent = (byte) 12;
        public const byte UpdateUnitDatas = (byte) 13;
        public const byte UpdateChangedUnitDatas = (byte) 14;
        public const byte StartLoadBattlefield = (byte) 15;
        public const byte UpdateUnitData = (byte) 16;
        public const byte UnitJoinBattlefield = (byte) 20;
        public const byte UnitsJoinBattlefield = (byte) 21;
        public const byte SwitchWeapon = (byte) 22;
        public const byte SerializeData = (byte) 24;
        public const byte EnteringOvertime = (byte) 30;
        public const byte ApplyDamage = (byte) 47;
        public const byte CannonFire = (byte) 48;
        public const byte MissileFire = (byte) 49;
        public const byte SyncTime = (byte) 50;
        public const byte EventResponse = (byte) 54;
        public const byte SetMissileTargetNull = (byte) 55;
        public const byte SetHavTargetMissileOnDestroy = (byte) 56;
        public const byte Broadcast = (byte) 60;
        public const byte UpdateBattlefieldInfo = (byte) 63;
        public const byte CheatWarn = (byte) 64;
        public const byte FetchTimestamp = (byte) 66;
        public const byte GameOverAndPostResult = (byte) 67;
        public const byte GiveUp = (byte) 68;
        public const byte Rematch = (byte) 69;
        public const byte ChangeMasterClient = (byte) 70;
        public const byte GameOver = (byte) 71;
        public const byte SpeedHackV2 = (byte) 72;
        public const byte NextRound = (byte) 73;
        public const byte RoundReset = (byte) 74;
        public const byte RoundOver = (byte) 75;
        public const byte UpdateBattleFlag = (byte) 76;
        public const byte UpdateBattleFlagBase = (byte) 77;
        public const byte CaptureFlag = (byte) 78;
        public const byte AutoRepair = (byte) 79;
        public const byte BombFire = (byte) 80;
        public const byte LaserFire = (byte) 81;
        public const byte CloudBombFire = (byte) 82;
        public const byte Debug = (byte) 99;

        /// <summary>
        /// Built once by the static constructor; maps each constant's byte value to its field name.
        /// </summary>
        private static readonly Dictionary<byte, string> ByteStringDict;

        static PlaneEventCode()
        {
            // Each public static field is unboxed as byte, so a public static field of any other
            // type would make type initialization throw.
            var list = typeof(PlaneEventCode).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            ByteStringDict = new Dictionary<byte, string>(list.Length);
            foreach(var fieldInfo in list){
                var eventCode = (byte)fieldInfo.GetValue(null);
                // Checked before Add, so a duplicate raises an exception naming the field and its
                // value.
                if(ByteStringDict.ContainsKey(eventCode))
                {
                    throw new Exception("ParameterKey 定义的byte值重复 : " + fieldInfo.Name + " " + eventCode.ToString());
                }
                ByteStringDict.Add(eventCode, fieldInfo.Name);
            }
        }

        /// <summary>
        /// Example: code 15 gives "[StartLoadBattlefield](15)", while a code with no constant, such
        /// as 5, gives null.
        /// </summary>
        public static string CodeToString(byte code)
        {
            string name;
            if(ByteStringDict != null && ByteStringDict.TryGetValue(code, out name))
            {
                return string.Format("[{0}]({1})", name, code);
            }
            else
                return null;
        }
    }
}
