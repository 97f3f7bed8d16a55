using System.Collections.Generic;
using Dravinix.MiniJSON;
using VelviVo;

namespace Dravinix
{
    public class TutorialProfile: JsonProfile, IProfile
    {
        private readonly HashSet<TutorialStage> _completeStage = new HashSet<TutorialStage>();
        private readonly HashSet<TutorialStage> _waitCompleteStage = new HashSet<TutorialStage>();
        private int _resourceBaseStageState = -2;
        
        public bool NewTriggerResourceBase
        {
            get => _resourceBaseStageState == 2;
            set
            {
                if (!value)
                {
                    _resourceBaseStageState = 0;
                }
            }
        }
        
        protected override void Load(string jsonData)
        {
            var result = Json.Deserialize(jsonData) as Dictionary<string, object>;
            var stageType = typeof(TutorialStage);
            if (result != null)
            {
                foreach (var dicPair in result)
                {
                    var stageIdStr = dicPair.Key;
                    var stateValue = 0;
                    if (int.TryParse(dicPair.Value.ToString(), out stateValue))
                    {
                        if (System.Enum.IsDefined(stageType, stageIdStr))
                        {
                            var stage = (TutorialStage)System.Enum.Parse(stageType, stageIdStr);
                            if (stateValue == 1 && !CompleteStageContain(stage))
                            {
                                _completeStage.Add(stage);
                            }else if (stateValue == 0)
                            {
                                _waitCompleteStage.Add(stage);
                            }
                        }
                    }
                }
                
                CheckResourceBaseStage();
            }
        }

        public bool IsComplete(TutorialStage stage)
        {
            if (stage == TutorialStage.RESEARCH_SLOT_UNLOCK_START)
            {
                return CompleteStageContain(stage) || CompleteStageContain(TutorialStage.TUTORIAL_1_FINISH);
            }
            return CompleteStageContain(stage);
        }

        private bool CompleteStageContain(TutorialStage stage)
        {
            return _completeStage.Contains(stage);
        }

        public bool IsWaitComplete(TutorialStage stage)
        {
            return _waitCompleteStage.Contains(stage);
        }

        public void TryCompleteStage(TutorialStage stage, bool isImplicit = false)
        {
            if (IsComplete(stage))
            {
                return;
            }
            if (!isImplicit && stage == TutorialStage.CHRISTMAS_HELP_SANTA_GROW_SKIN)
            {
                ProfileMgr.LocalUserProfile.TryRecordNewbieDay(TutorialStage.CHRISTMAS_HELP_SANTA_GROW_SKIN);
            }
            CompleteStage(stage);
        }
        
        public void CompleteStage(TutorialStage stage, int step = 1)
        {
            if (step == 1)
            {
               _completeStage.Add(stage);
            }
            switch (stage)
            {
                case TutorialStage.PLANE_SELECTION:
                    if (KVRepLite.IsKeyActive("BlockTutorialRequest"))
                    {
                        break;
                    }
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
                case TutorialStage.UNLOCK_CHEST:
                    if (KVRepLite.IsKeyActive("BlockOpenChestRequest"))
                    {
                        break;
                    }
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
                case TutorialStage.FRIENDSHIP:
                    if (KVRepLite.IsKeyActive("BlockLaboratoryRequest"))
                    {
                        break;
                    }
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
                case TutorialStage.RESEARCH_UNLOCK_END:
                    if (KVRepLite.IsKeyActive("BlockUpgradeTechRequest"))
                    {
                        break;
                    }
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
                case TutorialStage.PVP_TRIAL_REWARD:
                    if (KVRepLite.IsKeyActive("BlockLevelChallengeRequest"))
                    {
                        break;
                    }
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
                //为了打开战令界面需要客户端先发送
                case TutorialStage.BATTLE_PASS:
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString()).OnRequestSuccess(_ =>
                    {
                        MonoSingletonAC<AutoPopPageManager>.Inst.AddAutoPage("PopPage_SeasonManualOpen");
                    });
                    break;
                case TutorialStage.CHRISTMAS_COLUMN_COLLECT_MULTY:
                case TutorialStage.TUTORIAL_1_FINISH:
                    break;
                default:
                    Client.Request("TutorialLogic:CompleteTutorialStage", stage.ToString(), step.ToString());
                    break;
            }
        }

        public void SkipTutorialStage(params TutorialStage[] stages)
        {
            foreach (var stage in stages)
            {
                _completeStage.Add(stage);
            }
            Client.BlockedRequest("TutorialLogic:SkipTutorialStage", System.Linq.Enumerable.Select(stages, stage => stage.ToString()))
                .OnRequestSuccess(result =>
            {
                #if UNITY_EDITOR || TEST_ENV
                    System.Linq.Enumerable.ToList(stages)
                        .ForEach(stage => GameDebugger.SetModifyLog($"skip tutorial {stage}"));
                #endif
                if (System.Linq.Enumerable.Contains(stages, TutorialStage.CHRISTMAS_HELP_SANTA_GROW_SKIN))
                {
                    ProfileMgr.LocalUserProfile.TryRecordNewbieDay(TutorialStage.CHRISTMAS_HELP_SANTA_GROW_SKIN);
                }
                MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            });
        }

        private void CheckResourceBaseStage()
        {
            if (_resourceBaseStageState < 0)
            {
                if (CompleteStageContain(TutorialStage.RESOURCE_BASE_UNLOCK_B))
                {
                    _resourceBaseStageState = 1;
                }else if (IsWaitComplete(TutorialStage.RESOURCE_BASE_UNLOCK_B))
                {
                    if (_resourceBaseStageState == -1)
                    {
                        _resourceBaseStageState = 2;
                    }
                    else
                    {
                        _resourceBaseStageState = 0;
                    }
                }
                else
                {
                    _resourceBaseStageState = -1;
                }
            }
        }
    }
}
