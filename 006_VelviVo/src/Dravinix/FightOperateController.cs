/*
 * Triggers the player's aerobatic moves and manages their sound effects. Each move method
 * broadcasts "StartAerobatic" and plays a clip, storing the returned audio index per clip ID in
 * _playSpecialClip. The listeners added in Construct then stop those clips when the player is
 * destroyed, pause and later resume them around a manual pause, and skip the resume after game
 * over. SetPlayer must run before any move, because clips are played at the player plane's
 * transform.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class FightOperateController : MonoSingletonAC<FightOperateController>
    {
        private PlayerPlaneAction _playerPlaneAction;
        private List<MyBaseAudioSource> _audioListBeforPause;
        /// <summary>
        /// Set by the GameOver message and reset by SetPlayer; while true, unpausing does not
        /// resume the paused clips.
        /// </summary>
        private bool _isGameOver;

        protected override void Construct()
        {
            this.gameObject.name = this.GetType().ToString();
            //添加事件监听
            AddListener();
        }

        protected override void Release()
        {
            //移除事件监听
            RemoveListener();
        }

        public void SetPlayer(UnityEngine.GameObject player)
        {
            _playerPlaneAction = player.GetComponent<PlayerPlaneAction>();
            // Drops the indices of the previous player's clips without stopping those clips.
            _playSpecialClip.Clear();
            _isGameOver = false;
        }
        
        private void AddListener()
        {
            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
            //关卡和练习关仍有暂停功能
            Messenger<bool>.AddListener("ManualPauseGame", OnManualPauseGame);
            Messenger.AddListener("GameOver", OnGameOver);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);
            Messenger<bool>.RemoveListener("ManualPauseGame", OnManualPauseGame);
            Messenger.RemoveListener("GameOver", OnGameOver);
        }

        private void OnGameOver()
        {
            // Null until the first pause. Clearing it here means a later unpause has nothing to
            // resume.
            if (_audioListBeforPause != null)
            {
                _audioListBeforPause.Clear();
            }
            _isGameOver = true;
        }
        
        private void OnPlayerDestroy()
        {
            StopSpecialMoveAudioClip();
        }

        private void OnManualPauseGame(bool paused)
        {
            if (paused)
            {
                //停止特技播放的音效
                List<int> audioIndexList = new List<int>();
                // Only the latest index per clip ID is stored, so an earlier play of the same clip
                // whose index was overwritten is not paused.
                audioIndexList.AddRange(_playSpecialClip.Values);
                _audioListBeforPause = UnitsAudioHelper.GetAudioSourceList(audioIndexList);
                if (_audioListBeforPause != null)
                {
                    // i advances only when an element is kept, because RemoveAt shifts the next
                    // element into slot i. For example, [playing, stopped, playing] pauses element
                    // 0, removes the stopped one, then pauses the element now at 1, leaving two
                    // paused sources.
                    for (int i = 0; i < _audioListBeforPause.Count;)
                    {
                        var listElement = _audioListBeforPause[i];
                        if (listElement != null && listElement.audioSource != null && listElement.audioSource.isPlaying)
                        {
                            listElement.audioSource.Pause();
                            ++i;
                        }
                        else
                        {
                            _audioListBeforPause.RemoveAt(i);
                        }
                    }
                }
            }
            else
            {
                //继续特技播放的音效
                if (_audioListBeforPause != null)
                {
                    // The list is cleared whether or not sources were resumed, so a later unpause
                    // cannot play them again.
                    if (!_isGameOver)   //失败结算的时候不用播放音效
                    {
                        foreach (var audioSource in _audioListBeforPause)
                        {
                            if(audioSource != null && audioSource.audioSource != null)
                                audioSource.audioSource.Play();
                        }
                    }
                    _audioListBeforPause.Clear();
                }
            }
        }

        public static bool IsAerobaticOpenInTutorial(AerobaticType aerobaticType)
        {
            // Outside a tutorial every aerobatic counts as open.
            if (false == TutorialController.Exist())
            {
                return true;
            }
            return TutorialController.Inst.IsAerobaticOpen(aerobaticType);
        }

        /// <summary>
        /// Keyed by clip ID, so replaying a move replaces its stored index instead of adding
        /// another. HoriRollLeft and HoriRollRight share one key.
        /// </summary>
        private Dictionary<string, int> _playSpecialClip = new Dictionary<string, int>();
        public void Climbout(bool isHorizontalLeft)
        {
            BrocastStartAerobaticMsg(AerobaticType.TYPE_CLIMBOUT, isHorizontalLeft);
            PlaySpecialMoveAudioClip("SpecialMove_Climbout");
        }

        public void BackRoll(bool isHorizontalLeft)
        {
            BrocastStartAerobaticMsg(AerobaticType.TYPE_BACKROLL, isHorizontalLeft);
            PlaySpecialMoveAudioClip("SpecialMove_BackRoll1");
        }

        public void HoriRollLeft()
        {
            BrocastStartAerobaticMsg(AerobaticType.TYPE_HORIROLL, true);
            PlaySpecialMoveAudioClip("SpecialMove_HoriRoll");
        }

        public void HoriRollRight()
        {
            BrocastStartAerobaticMsg(AerobaticType.TYPE_HORIROLL_RIGHT, false);
            PlaySpecialMoveAudioClip("SpecialMove_HoriRoll");
        }

        private void BrocastStartAerobaticMsg(AerobaticType aType, bool isHorizontalLeft)
        {
            Messenger<AerobaticType, bool>.Broadcast("StartAerobatic", aType, isHorizontalLeft);
        }

        //特技施放播放的音效这里保存音效ID，死亡取消播放
        public void PlaySpecialMoveAudioClip(string clipID)
        {
            // Uses _playerPlaneAction, which SetPlayer assigns.
            int boo = UnitsAudioHelper.PlayClip(clipID, _playerPlaneAction.transform);
            _playSpecialClip[clipID] = boo;
        }

        private void StopSpecialMoveAudioClip()
        {
            foreach (var item in _playSpecialClip)
            {
                // Stops every stored index, then clears the map so a later pause or destroy finds
                // nothing left to handle.
                UnitsAudioHelper.StopClip(item.Value);
            }
            _playSpecialClip.Clear();
        }
    }
}
