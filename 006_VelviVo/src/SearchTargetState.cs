/*
 * Runs the AI search state. After a randomized first wait, the aircraft steers toward its target
 * until a search period ends, then switches state by distance. Each AIExcute call jumps to cannon
 * or missile fire by range when the target is visible. Otherwise it steers toward the target,
 * turning to the reverse of the target's heading when within 200 units, or starting a rapid-back
 * manoeuvre when within 1000 and in front. The period is the entity's base searchTime scaled by a
 * clamped ratio from kills, score, remaining time or player HP. AIEnter stamps the entry times
 * that both timers measure from.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;
using Dravinix;
using Dravinix.Base.EF5;

public class SearchTargetState : State
{
    // 搜寻敌人状态

    private float firstSearchWaitTime;        // 第一次进入搜寻状态后等待时间

    /// <summary>
    /// Stored squared (1,960,000), so it compares directly with GetSqrDisToTarget without a square
    /// root.
    /// </summary>
    private static readonly float enterCannonStateDistance = Mathf.Pow(1400f, 2);       // 开始使用炮弹的距离（实际距离）

    /// <summary>
    /// Static, so every search state shares it, and two consecutive wait draws never repeat an
    /// index, even across instances.
    /// </summary>
    private static int lastWaitTimeIndex = 0;

    private static List<float> firstSearchWaitTimeList = new List<float>() { 2.0f, 4.0f, 6.0f, 8.0f };

    /// <summary>
    /// Squared (1,000,000) so it compares directly with sqrMagnitude in RotateTowardSearchTarget.
    /// </summary>
    private static readonly float closeDistanceSqrtm = Mathf.Pow(1000f, 2);      // 判断使用特技的距离标准。对于机器人， 如果和敌机的距离小于该值，并且满足一定条件，则会使用特技进行规避

    /// <summary>
    /// Cleared once the first wait ends and never set back to true, so only this state object's
    /// first search includes the wait.
    /// </summary>
    private bool isFirstEnterSearch = true;

    /// <summary>
    /// Latched when the target first comes within 200 units, so the head-on decision is made once
    /// per approach; cleared when the distance grows back to 200 or more.
    /// </summary>
    private bool isVeryNear;
    private bool isVeryNearRotating;
    private Quaternion veryNearRotation = Quaternion.identity;


    /// <summary>
    /// Both entry timestamps are reset on each entry, but a new wait is drawn only while the first
    /// search is still pending.
    /// </summary>
    public void AIEnter(AIEntity entity)
    {
        entity.lastEnterStateTime = Time.time;
        entity.lastEnterBehaviourTime = Time.time;

        if (isFirstEnterSearch)
        {
            firstSearchWaitTime = GetRandomFirstSearchWaitTime();
        }
    }


    /// <summary>
    /// Returns false when it is still waiting or has handed off to another state, and true when it
    /// steered this call.
    /// </summary>
    public bool AIExcute(ref AIEntity entity)
    {
        // 1.首先是否满足第一次搜寻条件
        if (isFirstEnterSearch)
        {
            if (IsWaitForFirstSearch(entity))
            {
                return false;
            }
            else
            {
                isFirstEnterSearch = false;
                // Restamping the entry time makes the search period start after the first wait
                // rather than at entry.
                entity.lastEnterStateTime = Time.time;
            }
        }

        // 2.判断单次盘旋搜寻时长是否达到
        if (!InSearchTimeInterval(entity))
        {
            // The search period is over, so the next state is chosen by distance and this state
            // stops.
            AIUtilities.ChangeStateByDistance(entity);
            return false;
        }
        else
        {
            // 3.判断搜寻状态下发现敌机的处理
            if (AIUtilities.CanSeeTarget(ref entity))
            {
                // For example, a target 1200 away gives 1,440,000, below 1,960,000, so cannon; at
                // 1500 it is missiles.
                if (AIUtilities.GetSqrDisToTarget(entity) < enterCannonStateDistance)
                {
                    entity.sm.EnterFireCannonState();
                }
                else
                {
                    entity.sm.EnterFireMissileState();
                }
                return false;
            }
            else
            {
                // 追击状态下特殊处理
                if (AIUtilities.GetSqrDisToTarget(entity) < 40000f)
                {
                    // Decided once per approach; a missing UnitManager or a target speed of 0
                    // leaves isVeryNearRotating false, so plain steering is used.
                    if (!isVeryNear && entity.targetTransform != null)
                    {
                        isVeryNear = true;
                        isVeryNearRotating = false;

                        var unitMgr = entity.targetTransform.GetComponent<UnitManager>();
                        if (unitMgr != null)
                        {
                            float enemySpeed = unitMgr.Action.GetSpeed();
                            if (enemySpeed != 0)
                            {
                                float selfSpeed = entity.aiPlaneAction.GetSpeed();
                                // Closing time assumes the two speeds add: distance 150 with
                                // speeds 100 and 50 gives 1 second. At a rotate speed of 60 the
                                // plane turns 60 degrees in that time, which is less than an angle
                                // of 90, so the fixed turn is chosen.
                                float estimatedTime = AIUtilities.GetDisToTarget(entity) / (enemySpeed + selfSpeed);
                                float estimatedAngle = Vector3.Angle(-entity.targetTransform.forward, entity.AIObj.transform.forward);
                                if (estimatedTime * GetRotateSpeed(entity) < estimatedAngle)
                                {
                                    var dir = -entity.targetTransform.forward;
                                    // Captured once; later calls keep steering toward this stored
                                    // rotation while the latch holds, even if the target changes
                                    // heading.
                                    veryNearRotation = Quaternion.LookRotation(dir);
                                    isVeryNearRotating = true;
                                }
                            }
                        }
                    }

                    if (isVeryNearRotating)
                    {
                        AIUtilities.setRotateDirection_new2(ref entity, veryNearRotation, GetRotateSpeed(entity));
                    }
                    else
                    {
                        RotateTowardSearchTarget(entity);
                    }
                }
                else
                {
                    // Leaving the 200-unit range clears the latch, so a new approach is judged
                    // afresh.
                    isVeryNear = false;

                    RotateTowardSearchTarget(entity);
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Stamps lastEnterTime, a separate field from the lastEnterStateTime used by this state's
    /// timers.
    /// </summary>
    public void AIExit(AIEntity entity)
    {
        entity.lastEnterTime = Time.time;
    }


    /// <summary>
    /// True while less than firstSearchWaitTime has passed since entry; entering at 10 with a wait
    /// of 4 holds until time 14.
    /// </summary>
    private bool IsWaitForFirstSearch(AIEntity entity)
    {
        if (entity.lastEnterStateTime + firstSearchWaitTime > Time.time)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Measured from lastEnterStateTime; reaching exactly the period's end still counts as inside.
    /// </summary>
    private bool InSearchTimeInterval(AIEntity entity)
    {
        float realtimeSearchTime = GetRealtimeSearchTime(entity);
        if (entity.lastEnterStateTime + realtimeSearchTime < Time.time)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Cache for the search period; the -1 values force a calculation on the first call.
    /// </summary>
    private float nextCalcSearchTimeTime = -1;
    private float lastCalcSearchTimeResult = -1;
    /// <summary>
    /// A result is reused until its own length has passed, so a 20-second period is recalculated at
    /// most every 20 seconds.
    /// </summary>
    private float GetRealtimeSearchTime(AIEntity entity)
    {
        float searchTime = lastCalcSearchTimeResult;

        if (Time.time > nextCalcSearchTimeTime || lastCalcSearchTimeResult < 0)
        {
            searchTime = CalcSearchTime(entity);

            lastCalcSearchTimeResult = searchTime;
            nextCalcSearchTimeTime = Time.time + searchTime;
        }

        return searchTime;
    }


    /// <summary>
    /// Returns the base searchTime unchanged when AdaptiveDiff is 0 or less; otherwise the base is
    /// multiplied by the mode-specific ratio when that ratio is positive.
    /// </summary>
    private float CalcSearchTime(AIEntity entity)
    {
        float searchTime = entity.searchTime;

        float adaptiveDiff = entity.AdaptiveDiff;
        if (adaptiveDiff <= 0f) return searchTime;

        //比值模式设定值
        float ratio = 0;

        var gameMode = BattleContext.GameMode;

        if (GameModeHelper.IsOnlyPVPMode(gameMode) || GameModeHelper.IsInfiniteBattleMode(gameMode))
        {
            if (BattlefieldMgr.Exist() && GameRoomMgr.Exist())
            {
                // Kills of every player visited, virtual or not, are summed per side until a
                // second real player appears. At that point the loop stops before counting that
                // player's kills.
                var allPlayers = BattlefieldMgr.Inst.AllPlayers;
                int myTeamKill = 0;
                int enemyTeamKill = 0;
                int playerCount = 0;
                foreach (PlayerAgent player in allPlayers)
                {
                    if (!player.IsVirtual)
                    {
                        ++playerCount;
                    }

                    if (playerCount > 1)
                    {
                        break;
                    }

                    if (BattleContext.IsTeammate(entity, player))
                    {
                        myTeamKill += player.KillCount;
                    }
                    else
                    {
                        enemyTeamKill += player.KillCount;
                    }
                }

                // With more than one real player ratio stays 0, which keeps the base search time.
                if (playerCount == 1)
                {
                    int leftTime = BattlefieldMgr.Inst.LeftTime;
                    int totalTime = GameRoomMgr.Inst.MaxGameTime;
                    if (totalTime > 0)
                    {
                        // Equal kills with 30 of 120 seconds left gives (0 + (30 - 60) / 120) / 2
                        // + 1 = 0.875, so the search shortens; a lead of 2 kills pushes the ratio
                        // past 2 before the clamp.
                        ratio = ((myTeamKill - enemyTeamKill) + (leftTime - totalTime / 2.0f) / totalTime) / 2 + 1;
                    }

                    // The clamp runs even when totalTime is 0, turning a ratio of 0 into 0.5 and
                    // halving the search time.
                    ratio = Mathf.Clamp(ratio, 0.5f, 2f);
                }
            }
        }
        else if (gameMode == GameMode.Map_Duel)//决斗
        {
            var reviveTime = GameController.MapCtl_Duel.ReviveTime;
            var playerScore = GameController.MapCtl_Duel.GetPlayerScore();
            var aiScore = GameController.MapCtl_Duel.GetAiScore();

            var gameTimeInfo = GetGameTimeInfo();
            if (gameTimeInfo.totalTime > 0)
            {
                // Same formula as the team modes, with the player's score minus the AI's score in
                // place of the kill difference; a totalTime of 0 again clamps to 0.5.
                ratio = ((playerScore - aiScore) + (gameTimeInfo.leftTime - gameTimeInfo.totalTime / 2.0f) / gameTimeInfo.totalTime) / 2 + 1;
            }

            ratio = Mathf.Clamp(ratio, 0.5f, 2f);

        }
        else if (gameMode == GameMode.IslandTotalPower ||
                 gameMode == GameMode.Island2 ||
                 gameMode == GameMode.TotalDominationMode ||

                 gameMode == GameMode.EW008GameMode ||
                 gameMode == GameMode.Island5 ||
                 gameMode == GameMode.OnlyPVEOutpost ||     //拦截空域据点
                 gameMode == GameMode.RedAndBlueGameMode)   //拦截空域双人对战
        {
            // HP progress is 0 when there is no current player or its Action is not a
            // PlayerPlaneAction.
            var hp = (BattleContext.CurrentPlayer?.Action as PlayerPlaneAction)?.GetHpProgress() ?? 0;

            var gameTimeInfo = GetGameTimeInfo();
            if (gameTimeInfo.totalTime > 0)
            {
                // Not halved, unlike the other formulas: HP 0.8 with 60 of 120 seconds left gives
                // 0.3 + 0 + 1 = 1.3.
                ratio = (hp - 0.5f) + (gameTimeInfo.leftTime - gameTimeInfo.totalTime / 2.0f) / gameTimeInfo.totalTime + 1;
            }

            ratio = Mathf.Clamp(ratio, 0.5f, 2f);
        }

        // After any clamp the ratio is at least 0.5, so only an unmatched mode, missing managers
        // or more than one real player leave the base time unscaled.
        if (ratio > 0f) searchTime *= ratio;

        return searchTime;
    }


    /// <summary>
    /// Returns (0, 0) without a FightTimeMgr, which makes every caller's totalTime &gt; 0 check
    /// fail.
    /// </summary>
    private (float totalTime, float leftTime) GetGameTimeInfo()
    {
        (float totalTime, float leftTime) gameTimeInfo = (0f, 0f);
        if (!FightTimeMgr.Exist()) return gameTimeInfo;

        var totalTime = FightTimeMgr.Inst.LimitTime;
        var fightTime = FightTimeMgr.Inst.TotalFightTime;
        var leftTime = totalTime - fightTime;
        // Time left never goes below 0 once the fight runs past its limit.
        leftTime = leftTime < 0f ? 0f : leftTime;

        gameTimeInfo.totalTime = totalTime;
        gameTimeInfo.leftTime = leftTime;
        return gameTimeInfo;
    }


    /// <summary>
    /// Does nothing without a target.
    /// </summary>
    private void RotateTowardSearchTarget(AIEntity entity)
    {
        Transform selfTrans = entity.AIObj.transform;
        Transform targetTrans = entity.targetTransform;

        if (targetTrans == null) return;

        // 表示接下来闪反
        bool isRapidBack = false;

        if ((targetTrans.position - selfTrans.position).sqrMagnitude < closeDistanceSqrtm)
        {
            // The rapid-back manoeuvre needs all four conditions: in front of the target, not
            // already in aerobatics, a robot AI, and CanSearchSpecialBack allowing it.
            if (AIUtilities.isFrontOfTarget(ref entity) && !entity.isInAerobatic
                                                        && entity.isRobotAI
                                                        && AIAerobaticTool.CanSearchSpecialBack(ref entity))
            {
                isRapidBack = true;
            }
        }

        if (isRapidBack)
        {
            AIAerobaticState.StartAerobaticMove(entity, AIAerobaticType.rapidBack);
        }
        else
        {
            // Otherwise a predictive turn toward the target at the search rotate speed.
            AIUtilities.setRotateDirection_predict(ref entity, GetRotateSpeed(entity));
        }
    }


    /// <summary>
    /// dynamicAgility doubles the turn rate, for example 45 becomes 90.
    /// </summary>
    private float GetRotateSpeed(AIEntity entity)
    {
        if (entity.dynamicAgility == false)
        {
            return entity.searchRotateSpeed;
        }
        else
        {
            return entity.searchRotateSpeed * 2;
        }
    }


    /// <summary>
    /// Random.Range with ints excludes the upper bound, so it yields 0 to 3 here. A draw equal to
    /// the previous index moves to the next one and wraps, so with last index 3 a draw of 3 becomes
    /// 0 and returns 2.0. Because the index starts at 0, the first call never returns 2.0.
    /// </summary>
    private static float GetRandomFirstSearchWaitTime()
    {
        int length = firstSearchWaitTimeList.Count;
        int index = Random.Range(0, length);
        if (lastWaitTimeIndex == index)
        {
            index += 1;
            if (index == length)
            {
                index = 0;
            }
        }
        lastWaitTimeIndex = index;

        return firstSearchWaitTimeList[index];
    }
}
