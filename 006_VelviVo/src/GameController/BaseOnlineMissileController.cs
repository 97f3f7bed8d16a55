/*
 * Base class for online mission controllers. Start runs as a coroutine that waits until the room
 * has finished loading the battlefield, then calls MissionStart unless the game has already
 * closed. While the room is in battle, Update pushes the remaining time to the HUD once per
 * second; once the battle ends it disables the component. OnEventCall announces players
 * re-entering or leaving the game, and subclasses supply UpdateBattlefieldInfo.
 */
using System.Collections;
using System.Collections.Generic;
using static Game;
using Photon;
using UnityEngine;
using Dravinix;

namespace GameController
{
    public abstract class BaseOnlineMissileController : BaseMissionController
    {
        /// <summary>
        /// Seconds left until the next time push. It starts at 0, so the first in-battle frame
        /// pushes at once.
        /// </summary>
        private float _timeUpdateInterval;

        public abstract void UpdateBattlefieldInfo(Dictionary<byte, object> info);

        /// <summary>
        /// After each push the interval resets to 1 second and is counted down by frame time.
        /// Disabling the component stops every later Update until something re-enables it.
        /// </summary>
        private void Update()
        {
            if (GameRoomMgr.Inst.IsInBattle)
            {
                if (_timeUpdateInterval > 0)
                {
                    _timeUpdateInterval -= Time.deltaTime;
                    return;
                }

                _timeUpdateInterval = 1;
                // LeftTime is divided by 1000, so a value of 90000 is shown as 90.
                BattlefieldMsgNotifier.Inst.UpdateTime(BattlefieldMgr.Inst.LeftTime / 1000F);
            }
            else
            {
                this.enabled = false;
            }
        }

        private IEnumerator Start()
        {
            // The loop polls once per frame, so MissionStart never runs before loading has
            // finished.
            while (!GameRoomMgr.Inst.FinishLoadBattlefield)
            {
                yield return null;
            }

            if (!GameRoomMgr.Inst.GameClosed)
            {
                MissionStart();
            }
        }

        /// <summary>
        /// Awake and OnDestroy are empty virtual hooks, so overrides can safely call base.
        /// </summary>
        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnEventCall(byte eventCode, object content, int senderId)
        {
            switch (eventCode)
            {
                // Event 0 is reported as "EnterGameAgain" and event 1 as "LeftGame"; both expect
                // content to be a boxed byte unit hash, and any other type makes the cast throw.
                case 0:
                case 1:
                {
                    var hashCode = (byte)content;
                    var unitMgr = BattlefieldMgr.Inst.GetUnit(hashCode);
                    // Nothing is announced for spectators, for units that are not players, or for
                    // agents that fail their own bool check.
                    if (unitMgr is PlayerAgent player && player && !player.IsSpectator)
                    {
                        var nickName = player.NickName;
                        bool isTeammate = BattlefieldUnitsMgr.Inst.IsTeammate(player.Camp, player.InfiniteBattleCamp);
                        var playerState = eventCode == 0 ? "EnterGameAgain" : "LeftGame";
                        var gameController = BattlefieldMgr.Inst.GameController as InfiniteBattleCampFlagController;
                        // Only the infinite battle camp flag controller adds a camp-specific
                        // colour to the message.
                        if (gameController is not null)
                        {
                            TextManager.Inst.ShowFieldPlayerStateInfo(isTeammate, LocalizeUtils.GetFieldPlayerStateInfo(nickName, playerState, isTeammate), gameController.GetEnemyCampScorePageAndKillInfoColor(gameController.GetClientCamp(player.InfiniteBattleCamp), player.IsMyself));
                        }
                        else
                        {
                            TextManager.Inst.ShowFieldPlayerStateInfo(isTeammate, LocalizeUtils.GetFieldPlayerStateInfo(nickName, playerState, isTeammate));
                        }
                    }

                    break;
                }
            }
        }
    }
}
