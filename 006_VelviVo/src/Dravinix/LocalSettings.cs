/*
 * Keeps each user's on-screen control layout and a few gameplay preferences, saving them through a
 * prefs wrapper built around MakeKey. There are two parallel layouts, a general one and an Airbase
 * one. Each is held as a JSON string mapping control names to "x, y, size" text, plus a dictionary
 * parsed lazily from that string. Reload reads each string from prefs, drops the parsed cache, and
 * merges in built-in defaults for any names that are missing. The getters pick either the built-in
 * default or the stored entry, add a "_Joystick" or "_Automatic" suffix for mode-dependent
 * controls, and parse the text into a position and a size. The setters update the cached
 * dictionary, reserialize it and write it back at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class LocalSettings : IProfile
    {
        /// <summary>
        /// Serialized Airbase layout: a JSON object whose values are "x, y, size" strings, keyed by
        /// control name (with a mode suffix for mode-dependent controls).
        /// </summary>
        string customPosition_Airbase;
        /// <summary>
        /// Parsed cache of customPosition_Airbase; null means "parse again on next access", so it
        /// must be cleared whenever the string is replaced from prefs.
        /// </summary>
        Dictionary<string, object> customPositionDic_Airbase;
        const string K_AirbaseCustomPosition = "Airbase_CustomPosition";
        /// <summary>
        /// The cache is cleared before merging defaults so that DefaultAirbaseCustomPosition parses
        /// the freshly read string instead of a stale dictionary.
        /// </summary>
        void ReloadAirbase()
        {
            // When nothing usable is stored, the later cast to a dictionary yields null and the
            // full default set is used instead.
            customPosition_Airbase = prefs.GetString(K_AirbaseCustomPosition);
            customPositionDic_Airbase = null;
            DefaultAirbaseCustomPosition();
        }

        /// <summary>
        /// Ensures every known Airbase control has an entry. Values the user already saved are
        /// kept; only absent names receive defaults. The result updates customPosition_Airbase in
        /// memory only; it reaches prefs on the next SetAirbaseCustomPosition.
        /// </summary>
        void DefaultAirbaseCustomPosition()
        {
            var oldDic = GetAirbaseCustomPositionDic();
            // Mode-dependent controls get two entries sharing one default, one per suffix.
            // Joystick, the ControlPad speed buttons and SpeedUp/SpeedDown have a single
            // unsuffixed entry.
            var dic = new Dictionary<string, string>
            {
                { "Joystick", joystick_Airbase },
                { "ControlPadSpeedUp", controlPadSpeedUp_Airbase },
                { "ControlPadSpeedDown", controlPadSpeedDown_Airbase },
                { "Network_Joystick", network_Airbase },
                { "Network_Automatic", network_Airbase },
                { "SpeedAndAltitude_Joystick", speedAndAltitude_Airbase },
                { "SpeedAndAltitude_Automatic", speedAndAltitude_Airbase },
                { "SpeedUp", speedUp_Airbase },
                { "SpeedDown", speedDown_Airbase },
                { "CannonBtn_Joystick", cannonBtn_Airbase },
                { "CannonBtn_Automatic", cannonBtn_Airbase },
                { "MissileBtn_Joystick", missileBtn_Airbase },
                { "MissileBtn_Automatic", missileBtn_Airbase },
                { "BombBtn_Joystick", bombBtn_Airbase },
                { "BombBtn_Automatic", bombBtn_Airbase },
                { "PauseBtn_Joystick", pauseBtn_Airbase},
                { "PauseBtn_Automatic", pauseBtn_Airbase},
                { "FightStatus_Joystick", fightStatus_Airbase },
                { "FightStatus_Automatic", fightStatus_Airbase },
            };
            // The cache stays null on this path, so the next GetAirbaseCustomPositionDic parses
            // these serialized defaults.
            if (oldDic == null)
            {
                customPosition_Airbase = Json.Serialize(dic);
            }
            else
            {
                // oldDic is the cached dictionary itself, so added keys are visible to readers
                // immediately and stay consistent with the reserialized string.
                bool isChanged = false;
                foreach(var kv in dic)
                {
                    if (!oldDic.ContainsKey(kv.Key))
                    {
                        isChanged = true;
                        oldDic.Add(kv.Key, kv.Value);
                    }
                }
                // Reserializes only if something was added, leaving the stored text untouched when
                // all keys already exist.
                if (isChanged)
                {
                    customPosition_Airbase = Json.Serialize(oldDic);
                }
            }
        }
        /// <summary>
        /// Returns the stored "x, y, size" text, or an empty string when there is no layout or no
        /// such key; an empty result makes the caller leave its ref arguments unchanged.
        /// </summary>
        string GetAirbaseCustomPosition(string customName)
        {
            var dic = GetAirbaseCustomPositionDic();
            if (dic != null && dic.ContainsKey(customName))
                return DataUtil.TryGetString(dic, customName);
            return string.Empty;
        }

        /// <summary>
        /// Parses the JSON at most once per reset of the cache; later calls return the same
        /// dictionary instance that the setters mutate.
        /// </summary>
        Dictionary<string, object> GetAirbaseCustomPositionDic()
        {
            if(customPositionDic_Airbase == null)
            {
                customPositionDic_Airbase = Json.Deserialize(customPosition_Airbase) as Dictionary<string, object>;
            }
            return customPositionDic_Airbase;
        }

        /// <summary>
        /// Fills position and size for an Airbase control. isUserDefault returns the built-in
        /// default instead of the saved value. inBattle takes the control mode from the local user
        /// profile rather than this instance. Example: "CannonBtn" with control pad off reads key
        /// "CannonBtn_Automatic". An unrecognised name leaves position and size as passed in.
        /// </summary>
        public void GetAirbaseKeyPositionInfo(string name, ref Vector2 position, ref float size, bool isUserDefault = false, bool inBattle = false)
        {
            var suffix = GetPositionInfoSuffix(inBattle ? ProfileMgr.LocalUserProfile.IsControlPad : IsControlPad);
            string info = string.Empty;
            switch (name)
            {
                case "Joystick":
                    if (isUserDefault)
                        info = joystick_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name);
                    break;

                case "ControlPadSpeedUp":
                    if (isUserDefault)
                        info = controlPadSpeedUp_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name);
                    break;

                case "ControlPadSpeedDown":
                    if (isUserDefault)
                        info = controlPadSpeedDown_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name);
                    break;

                case "Network":
                    if (isUserDefault)
                        info = network_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "SpeedAndAltitude":
                    if (isUserDefault)
                        info = speedAndAltitude_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "SpeedUp":
                    if (isUserDefault)
                        info = speedUp_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name);
                    break;

                case "SpeedDown":
                    if (isUserDefault)
                        info = speedDown_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name);
                    break;

                case "CannonBtn":
                    if (isUserDefault)
                        info = cannonBtn_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "MissileBtn":
                    if (isUserDefault)
                        info = missileBtn_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "BombBtn":
                    if (isUserDefault)
                        info = bombBtn_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "PauseBtn":
                    if (isUserDefault)
                        info = pauseBtn_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;

                case "FightStatus":
                    if (isUserDefault)
                        info = fightStatus_Airbase;
                    else
                        info = GetAirbaseCustomPosition(name + suffix);
                    break;
            }

            // Example: "-125, 230, 1" splits into "-125", " 230", " 1". Invariant-culture float
            // parsing accepts the spaces, giving position (-125, 230) and size 1. The Vector3's z
            // is dropped when it is stored into the Vector2. Text with fewer than three parts, or
            // non-numeric parts, throws.
            if (!string.IsNullOrEmpty(info))
            {
                var infos = info.Split(',');
                position = new Vector3(float.Parse(infos[0], CultureInfo.InvariantCulture), float.Parse(infos[1], CultureInfo.InvariantCulture), 0);
                size = float.Parse(infos[2], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Only overwrites a name that already exists, so an unknown name changes nothing in the
        /// dictionary, yet the layout is still reserialized and written to prefs.
        /// </summary>
        void SetAirbaseCustomPosition(string customName, string info)
        {
            var dic = GetAirbaseCustomPositionDic();
            if (dic != null && dic.ContainsKey(customName))
                dic[customName] = info;
            customPosition_Airbase = Json.Serialize(dic);
            prefs.SetString(K_AirbaseCustomPosition, customPosition_Airbase);
        }

        /// <summary>
        /// Saves an Airbase control position using this instance's IsControlPad; unlike the getter,
        /// it never consults the in-battle profile. Joystick, SpeedUp and SpeedDown are saved only
        /// in control-pad mode, and the ControlPad speed buttons only outside it. Unknown names are
        /// ignored.
        /// </summary>
        public void SetAirbaseKeyPositionInfo(string name, string info)
        {
            var suffix = GetPositionInfoSuffix(IsControlPad);
            switch (name)
            {
                case "Joystick":
                case "SpeedUp":
                case "SpeedDown":
                    if (!IsControlPad)
                        break;
                    SetAirbaseCustomPosition(name, info);
                    break;
                case "ControlPadSpeedUp":
                case "ControlPadSpeedDown":
                    if (IsControlPad)
                        break;
                    SetAirbaseCustomPosition(name, info);
                    break;

                case "Network":
                case "SpeedAndAltitude":
                case "CannonBtn":
                case "MissileBtn":
                case "BombBtn":
                case "PauseBtn":
                case "FightStatus":
					// Mode-dependent controls are stored per mode, so an edit made in one mode
					// does not move the same control in the other.
					SetAirbaseCustomPosition(name + suffix, info);
                    break;
            }
        }
        /// <summary>
        /// Airbase defaults in the same "x, y, size" text format that GetAirbaseKeyPositionInfo
        /// parses. Compared with the general set, CannonBtn and MissileBtn sit elsewhere and a
        /// BombBtn is added.
        /// </summary>
        string joystick_Airbase = "240, -168, 1";
        string controlPadSpeedUp_Airbase = "125, 140, 1";
        string controlPadSpeedDown_Airbase = "125, -140, 1";
        string network_Airbase = "120, 34, 1";
        string speedAndAltitude_Airbase = "-150, 88, 1";
        string speedUp_Airbase = "-330, 2, 1";
        string speedDown_Airbase = "-330, -190, 1";
        string cannonBtn_Airbase = "-125, 0, 1";
        string missileBtn_Airbase = "-125, 230, 1";
        string bombBtn_Airbase = "-125, -230, 1";
        string pauseBtn_Airbase = "-81,-83,1";
        string fightStatus_Airbase = "128,-54, 1";

        /// <summary>
        /// Defaults for the general layout, which also places the spectator controls.
        /// </summary>
        string joystick = "240, -168, 1";
        string controlPadSpeedUp = "125, 140, 1";
        string controlPadSpeedDown = "125, -140, 1";
        string network = "120, 34, 1";
        string speedAndAltitude = "-150, 88, 1";
        string speedUp = "-330, 2, 1";
        string speedDown = "-330, -190, 1";
        string cannonBtn = "-125, -140, 1";
        string missileBtn = "-125, 140, 1";
        string pauseBtn = "-81,-83,1";
        string fightStatus = "128,-54, 1";
        string spectators = "-280,-150, 1";
        string spectateview = "-192,-150, 1";

        /// <summary>
        /// Keys are handed to prefs, the wrapper constructed with MakeKey, rather than to
        /// PlayerPrefs directly.
        /// </summary>
        const string K_CustomPosition = "CustomPosition";
        const string K_SwipeScreen = "SwipeScreen";
        const string K_BanCobra = "BanCobra";
        const string K_BanBackflip = "BanBackflip";
        const string K_FPSIdx = "FPSIdx";
        const string K_AutoSwitchQuality = "AutoSwitchQuality";
        const string K_FirstEnterEquipLottery = "FirstEnterEquipLottery";


        PlayerPrefsWithKeyWrapper prefs;
        /// <summary>
        /// The wrapper must exist before Reload, because Reload reads every stored value through
        /// it.
        /// </summary>
        public LocalSettings()
        {
            prefs = new PlayerPrefsWithKeyWrapper(MakeKey);
            Reload();
        }

        /// <summary>
        /// Refreshes all cached settings from prefs: the general layout, then the swipe and ban
        /// flags, then the Airbase layout. AutoSwitchQuality is not cached and needs no reload.
        /// </summary>
        public void Reload()
        {
            customPosition = prefs.GetString(K_CustomPosition);
            customPositionDic = null;
            DefaultCustomPosition();

            // Swipe type defaults to 1 and the ban flags to false when nothing has been saved.
            swipeScreenType = prefs.GetInt(K_SwipeScreen, 1);

            banCobra = prefs.GetBool(K_BanCobra, false);
            banBackflip = prefs.GetBool(K_BanBackflip, false);

            ReloadAirbase();
        }

        /// <summary>
        /// Same merge as DefaultAirbaseCustomPosition but for the general layout and its keys:
        /// existing user values are kept and missing names get defaults.
        /// </summary>
        void DefaultCustomPosition()
        {
            var oldDic = GetCustomPositionDic();
            var dic = new Dictionary<string, string>
            {
                { "Joystick", joystick },
                { "ControlPadSpeedUp", controlPadSpeedUp },
                { "ControlPadSpeedDown", controlPadSpeedDown },
                { "Network_Joystick", network },
                { "Network_Automatic", network },
                { "SpeedAndAltitude_Joystick", speedAndAltitude },
                { "SpeedAndAltitude_Automatic", speedAndAltitude },
                { "SpeedUp", speedUp },
                { "SpeedDown", speedDown },
                { "CannonBtn_Joystick", cannonBtn },
                { "CannonBtn_Automatic", cannonBtn },
                { "MissileBtn_Joystick", missileBtn },
                { "MissileBtn_Automatic", missileBtn },
                { "PauseBtn_Joystick", pauseBtn},
                { "PauseBtn_Automatic", pauseBtn},
                { "FightStatus_Joystick", fightStatus },
                { "FightStatus_Automatic", fightStatus },
                { "Spectators_Joystick", spectators},
                { "Spectators_Automatic", spectators},
                { "SpectateView_Joystick", spectateview},
                { "SpectateView_Automatic", spectateview}
            };
            if (oldDic == null)
            {
                customPosition = Json.Serialize(dic);
            }
            else
            {
                bool isChanged = false;
                foreach(var kv in dic)
                {
                    if (!oldDic.ContainsKey(kv.Key))
                    {
                        isChanged = true;
                        oldDic.Add(kv.Key, kv.Value);
                    }
                }
                if (isChanged)
                {
                    customPosition = Json.Serialize(oldDic);
                }
            }

        }

        /// <summary>
        /// Suffixes appended to mode-dependent control names, matching the keys in both default
        /// dictionaries.
        /// </summary>
        const string joyStr = "_Joystick";
        const string autoStr = "_Automatic";

        string customPosition;
        Dictionary<string, object> customPositionDic;
        /// <summary>
        /// Control pad on maps to "_Joystick" and off maps to "_Automatic".
        /// </summary>
        static string GetPositionInfoSuffix(bool isControlPad)
        {
            if(!isControlPad)
                return autoStr;
            return joyStr;
        }
        /// <summary>
        /// General-layout counterpart of GetAirbaseKeyPositionInfo, with the same default-or-stored
        /// choice, suffix rule and parsing. It handles Spectators and SpectateView and has no
        /// BombBtn case, so "BombBtn" leaves the ref arguments unchanged.
        /// </summary>
        public void GetKeyPositionInfo(string name, ref Vector2 position, ref float size, bool isUserDefault = false, bool inBattle = false)
        {
            var suffix = GetPositionInfoSuffix(inBattle ? ProfileMgr.LocalUserProfile.IsControlPad : IsControlPad);
            string info = string.Empty;
            switch (name)
            {
                case "Joystick":
                    if (isUserDefault)
                        info = joystick;
                    else
                        info = GetCustomPosition(name);
                    break;

                case "ControlPadSpeedUp":
                    if (isUserDefault)
                        info = controlPadSpeedUp;
                    else
                        info = GetCustomPosition(name);
                    break;

                case "ControlPadSpeedDown":
                    if (isUserDefault)
                        info = controlPadSpeedDown;
                    else
                        info = GetCustomPosition(name);
                    break;

                case "Network":
                    if (isUserDefault)
                        info = network;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;

                case "SpeedAndAltitude":
                    if (isUserDefault)
                        info = speedAndAltitude;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;

                case "SpeedUp":
                    if (isUserDefault)
                        info = speedUp;
                    else
                        info = GetCustomPosition(name);
                    break;

                case "SpeedDown":
                    if (isUserDefault)
                        info = speedDown;
                    else
                        info = GetCustomPosition(name);
                    break;

                case "CannonBtn":
                    if (isUserDefault)
                        info = cannonBtn;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;

                case "MissileBtn":
                    if (isUserDefault)
                        info = missileBtn;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;

                case "PauseBtn":
                    if (isUserDefault)
                        info = pauseBtn;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;

                case "FightStatus":
                    if (isUserDefault)
                        info = fightStatus;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;
                case "Spectators":
                    if (isUserDefault)
                        info = spectators;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;
                case "SpectateView":
                    if (isUserDefault)
                        info = spectateview;
                    else
                        info = GetCustomPosition(name + suffix);
                    break;
            }

            // For example, the spectators default "-280,-150, 1" yields position (-280, -150) and
            // size 1.
            if (!string.IsNullOrEmpty(info))
            {
                var infos = info.Split(',');
                position = new Vector3(float.Parse(infos[0], CultureInfo.InvariantCulture), float.Parse(infos[1], CultureInfo.InvariantCulture), 0);
                size = float.Parse(infos[2], CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Empty result when the layout or the key is absent; the caller then keeps its incoming
        /// values.
        /// </summary>
        string GetCustomPosition(string customName)
        {
            var dic = GetCustomPositionDic();
            if (dic != null && dic.ContainsKey(customName))
                return DataUtil.TryGetString(dic, customName);
            return string.Empty;
        }

        /// <summary>
        /// Lazily parsed view of customPosition; DefaultCustomPosition and SetCustomPosition mutate
        /// this same instance.
        /// </summary>
        Dictionary<string, object> GetCustomPositionDic()
        {
            if(customPositionDic == null)
            {
                customPositionDic = Json.Deserialize(customPosition) as Dictionary<string, object>;
            }
            return customPositionDic;
        }

        /// <summary>
        /// Updates only existing names, then writes the whole reserialized layout to prefs, so each
        /// call saves the full layout at once.
        /// </summary>
        void SetCustomPosition(string customName, string info)
        {
            var dic = GetCustomPositionDic();
            if (dic != null && dic.ContainsKey(customName))
                dic[customName] = info;
            customPosition = Json.Serialize(dic);
            prefs.SetString(K_CustomPosition, customPosition);
        }

        /// <summary>
        /// Saves a general-layout position under the same mode rules as SetAirbaseKeyPositionInfo,
        /// including the Spectators and SpectateView controls.
        /// </summary>
        public void SetKeyPositionInfo(string name, string info)
        {
            var suffix = GetPositionInfoSuffix(IsControlPad);
            switch (name)
            {
                case "Joystick":
                case "SpeedUp":
                case "SpeedDown":
                    if (!IsControlPad)
                        break;
                    SetCustomPosition(name, info);
                    break;
                case "ControlPadSpeedUp":
                case "ControlPadSpeedDown":
                    if (IsControlPad)
                        break;
                    SetCustomPosition(name, info);
                    break;

                case "Network":
                case "SpeedAndAltitude":
                case "CannonBtn":
                case "MissileBtn":
                case "PauseBtn":
                case "FightStatus":
                case "Spectators":
                case "SpectateView":
                    SetCustomPosition(name + suffix, info);
                    break;
            }
        }

        /// <summary>
        /// Forwards to BGMController; nothing is kept or saved in this class.
        /// </summary>
        public static bool MusicOn
        {
            get
            {
                return BGMController.MusicOn;
            }
            set
            {
                BGMController.MusicOn = value;
            }
        }
        public static bool SoundOn
        {
            get
            {
                return BGMController.SoundOn;
            }
            set
            {
                BGMController.SoundOn = value;
            }
        }

        /// <summary>
        /// Not persisted here. It only selects which suffix the getters and setters use, and which
        /// unsuffixed speed and joystick controls may be saved.
        /// </summary>
        public bool IsControlPad { get; set; }


        int swipeScreenType;
        /// <summary>
        /// The setter writes through to prefs immediately, so no separate save step is needed.
        /// </summary>
        public int SwipeScreenType
        {
            get
            {
                return swipeScreenType;
            }
            set
            {
                swipeScreenType = value;
                prefs.SetInt(K_SwipeScreen, swipeScreenType);
            }
        }

        bool banCobra;
        public bool BanCobra
        {
            get { return banCobra; }
            set
            {
                this.banCobra = value;
                prefs.SetBool(K_BanCobra, banCobra);
            }
        }

        bool banBackflip;
        public bool BanBackflip
        {
            get { return banBackflip; }
            set
            {
                this.banBackflip = value;
                prefs.SetBool(K_BanBackflip, banBackflip);
            }
        }

        /// <summary>
        /// Read from prefs on every access, defaulting to true; there is no cached field, unlike
        /// the other flags.
        /// </summary>
        public bool AutoSwitchQuality
        {
            get
            {
                return prefs.GetBool(K_AutoSwitchQuality, true);
            }
            set
            {
                prefs.SetBool(K_AutoSwitchQuality, value);
            }
        }

        /// <summary>
        /// Builds "&lt;id&gt;_&lt;key&gt;" from the singleton profile's id; for id 42 and
        /// "BanCobra" this gives "42_BanCobra".
        /// </summary>
        static string MakeKey(string key)
        {
            return Singleton<UserProfile>.Inst.id.ToString() + "_" + key;
        }

        /// <summary>
        /// Migrates values stored under "&lt;Identifys.UserId&gt;_&lt;name&gt;" keys directly in
        /// PlayerPrefs. Each value found is copied into the wrapper and the old key is deleted, so
        /// running this again does nothing. The in-memory layout only reflects a migrated value
        /// after Reload.
        /// </summary>
        public void VersionUpgrade()
        {
            var oldKeys = new List<string> { "MusicOn", "SoundOn" };
            for (int i = 0; i < oldKeys.Count; i++)
            {
                string tempKey = Identifys.UserId + "_" + oldKeys[i];
                if (PlayerPrefs.HasKey(tempKey))
                {
                    // These entries were stored as ints; 1 becomes true and any other value
                    // becomes false.
                    prefs.SetBool(oldKeys[i], PlayerPrefs.GetInt(tempKey) == 1);
                    PlayerPrefs.DeleteKey(tempKey);
                }
            }

            // This local constant has the same value as the class-level K_CustomPosition, so it
            // targets the same wrapper key that Reload reads.
            const string K_CustomPosition = "CustomPosition";
            string customPositionKey = Identifys.UserId + "_" + K_CustomPosition;
            if (PlayerPrefs.HasKey(customPositionKey))
            {
                prefs.SetString(K_CustomPosition, PlayerPrefs.GetString(customPositionKey));
                PlayerPrefs.DeleteKey(customPositionKey);
            }
        }
    }
}
