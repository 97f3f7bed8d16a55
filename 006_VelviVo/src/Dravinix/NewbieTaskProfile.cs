/*
 * Keeps the current newbie task's id, progress and status, plus a map of target counters, all
 * loaded from the server. It reports game events to the server so that task progress can advance.
 * HandleSwitchWeapon maps weapon switches to fixed target ids and passes them to
 * HandleNewbieTaskCount, which skips the request once the target map shows a positive count.
 * RcvTaskRwd claims the current task's reward after a resource overflow check, and the getters
 * expose the loaded values with small display adjustments.
 */
using System.Collections.Generic;
using GA;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class NewbieTaskProfile : IProfile
    {
        //xml表，这些都是配置里填写服务器下发的target_id，用于客户端依据收到的消息进行任务进度的增加
        public const int TASK_TARGET_SWITCH_MISSILE = 5303;
        public const int TASK_TARGET_SWITCH_CANNON = 5304;
        public const int TASK_TARGET_5301 = 5301;
        public const int TASK_TARGET_5302 = 5302;


        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            _taskId = DataUtil.TryGetInt(dict, "taskId");
            _progress = DataUtil.TryGetInt(dict, "progress");
            _status = DataUtil.TryGetInt(dict, "status");
            // Kept as the server's dictionary; HandleNewbieTaskCount reads its values back as
            // boxed longs.
            _targets = DataUtil.TryGetDictionary(dict, "targets");
        }

        public void RcvTaskRwd(string taskDesc)
        {
            var itemCfg = CfgDataCollection.GetNewbieTaskCfgData().GetNewbieTaskCfgItem(_taskId);
            if(itemCfg != null){
                // The claim request is sent only from the callback handed to CheckExceedBeforeAdds
                // along with the task's reward; nothing is sent when the config has no entry for
                // the task.
                VelviVo.PageHepler.CheckExceedBeforeAdds(itemCfg.Reward, () => {
                    // Captures the id now so the success callback records the claimed task even if
                    // LoadProfile replaces _taskId before the response arrives.
                    var last = _taskId;
                    Client.BlockedRequest("NewbieTaskLogic:ReceiveTaskRwd", _taskId).OnRequestSuccess(result => {
                        _lastRcvTaskId = last;
                        GameAnalysis.GA_NewbieTask(itemCfg);
                    });
                }, ResAddType.Receive, false);
            }
        }
        
        public void HandleSwitchWeapon(WeaponType type, string name)
        {
            // Missile switches always report 5124, plus a model-specific id for M5, M6 or M7;
            // normal weapons report only for C5, C6 and C7.
            if (type == WeaponType.MISSILE){
                HandleNewbieTaskCount(5124);
                if(name == "M5")
                    HandleNewbieTaskCount(5126);
                if(name == "M6")
                    HandleNewbieTaskCount(5138);
                if (name == "M7")
                    HandleNewbieTaskCount(5141);
            }
            else if (type == WeaponType.NORMAL){
                if(name == "C5")
                    HandleNewbieTaskCount(5131);
                if(name == "C6")
                    HandleNewbieTaskCount(5148);
                if (name == "C7")
                    HandleNewbieTaskCount(5144);
            }
        }

        public void HandleNewbieTaskCount(int targetId)
        {
            if(_targets != null){
                _targets.TryGetValue(targetId.ToString(), out object val);
                // A positive count means the target is already recorded, so no request is sent;
                // while _targets is null, every call sends one.
                if(val != null && (long)val > 0)
                     return;
            } 
            // Fire-and-forget: the result is ignored and no local field changes.
            Client.BlockedRequest("NewbieTaskLogic:HandleNewbieTaskCount", targetId).Forget();
        }
        
        
        public long GetTaskState(int taskId)
        {
            // Returns the single loaded status; taskId is not consulted.
            return _status;
        }

        public long GetTaskProgress(int taskId)
        {
            var cfg = CfgDataCollection.GetNewbieTaskCfgData();
            var itemCfg = cfg.GetNewbieTaskCfgItem(_taskId);
            if(_progress == 0 && itemCfg != null && itemCfg.TargetId == 5113){  //标题用的进度都是0，保证UI是显示进行中
                return 1;
            }
            return _progress;
        }

        public int GetCurTaskId()
        {
            // Before any task is loaded (_taskId 0), or for a negative id, task 1 is treated as
            // current.
            if (_taskId <= 0)
                return 1;
            return _taskId;
        }

        //任务id
        private int _taskId;

        //完成进度
        private int _progress;

        private int _status;

        //可以手动增加任务count的targetId集合
        private Dictionary<string, object> _targets;
        //最后接收的任务id
        private int _lastRcvTaskId;
        
    }
    
}
