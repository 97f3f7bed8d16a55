/*
 * Loading popup for a territory battle that lists the players of the current game room by side.
 * ShowJoiners walks the room's actor property tables and sets the spectator flags. It splits the
 * other actors into the local team and the opposing team and fills Friends and Enemies with a
 * fixed number of slots each. One frame later it destroys every DOTweenAnimation component under
 * the page.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UIBinding.Mapper;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_TerritoryBattleLoading : AbstractPage
    {
        private readonly BoolProperty _privateHasSpectatorProperty = new BoolProperty();
        private readonly BoolProperty _privateIsSpectatorProperty = new BoolProperty();
        private readonly Collection<UGUIVersusItem> _privateFriends = new Collection<UGUIVersusItem>();
        private readonly Collection<UGUIVersusItem> _privateEnemies = new Collection<UGUIVersusItem>();
        public bool HasSpectator { get { return _privateHasSpectatorProperty.GetValue(); } set { _privateHasSpectatorProperty.SetValue(value, false); } }
        public bool IsSpectator { get { return _privateIsSpectatorProperty.GetValue(); } set { _privateIsSpectatorProperty.SetValue(value, false); } }
        public Collection<UGUIVersusItem> Friends { get { return _privateFriends; } }
        public Collection<UGUIVersusItem> Enemies { get { return _privateEnemies; } }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            StartCoroutine(ShowJoiners());
        }

        private IEnumerator ShowJoiners()
        {
            var teamA = new List<Dictionary<byte, object>>();
            var teamB = new List<Dictionary<byte, object>>();

            Dictionary<byte, object>[] actorsProperties = MonoSingletonAC<Photon.GameRoomMgr>.Inst.ActorsProperties;
            bool hasSpectator = false;
            bool isSpectator = false;
            string clientId = MonoSingleton<RealtimeMgr>.Inst.ClientId;
            // With no actor properties, both lists are filled entirely with absent slots.
            if (actorsProperties != null)
            {
                for (int i = 0, length = actorsProperties.Length; i < length; i++)
                {
                    var eachProperty = actorsProperties[i];
                    // An actor whose entry 228 is 1 goes into neither team: it sets HasSpectator,
                    // and it also sets IsSpectator when its entry 217 equals this client's id.
                    if (eachProperty.Get<int>((byte)228, 0) == 1)
                    {
                        if (!hasSpectator)
                        {
                            hasSpectator = true;
                        }
                        if (eachProperty.Get<string>((byte)217, null) == clientId)
                        {
                            isSpectator = true;
                        }
                        continue;
                    }
                    // Actors whose entry 69 equals the local team id are friends; all others are
                    // enemies.
                    if (Singleton<UserProfile>.Inst.TeamId == eachProperty.Get<int>((byte)69, 0))
                    {
                        teamA.Add(eachProperty);
                    }
                    else
                    {
                        teamB.Add(eachProperty);
                    }
                }
            }
            HasSpectator = hasSpectator;
            IsSpectator = isSpectator;
            SetCollectionData(true, teamA, Friends);
            SetCollectionData(false, teamB, Enemies);
            // Waits one frame after the slots are filled before removing the animations with
            // DestroyImmediate.
            yield return null;
            var anims = gameObject.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            foreach (var anim in anims)
            {
                GameObject.DestroyImmediate(anim);
            }
        }

        private void SetCollectionData(bool isFriend, IList<Dictionary<byte, object>> datas, Collection<UGUIVersusItem> collection)
        {
            // Each side gets half of the mode's total player count; e.g. a total of 10 gives 5
            // slots, and with 3 actors, slots 3 and 4 are marked absent. Actors beyond the slot
            // count are not shown.
            int realCount = datas.Count;
            for (int i = 0; i < GameModeHelper.GetTotalPlayerCount(GameMode.TerritoryBattle)/2; i++)
            {
                var item = UIBindingHelper.GetItem<UGUIVersusItem>(i, collection);
                if (i < realCount)
                {
                    var data = datas[i];
                    item.TerritoryBattle(data, isFriend, string.Empty);
                }
                else
                {
                    item.TerritoryBattle(null, isFriend, LanguageManager.GetValue("Absent"));
                }
            }
        }
    }
}
