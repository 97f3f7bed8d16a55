/*
 * A dot that stays until its MainKey/SubKey pair is recorded in MarkStorage.
 */
using ObscuredTypes;
using Dravinix;

namespace UIMark
{
    /// <summary>
    /// 基础闪点
    /// * 玩家看过就消失
    /// * 支持设置主key，子key
    /// </summary>
    public class UGUISingleUseMark : UGUIMark
    {
        public override void Refresh()
        {
            ActiveTip(MarkStorage.Inst.NeedSingleClick(MainKey, SubKey));
        }

        public override void Record()
        {
            // Records only while shown, then hides without another refresh.
            if (!IsActive) return;
            MarkStorage.Inst.SingleUseClick(MainKey, SubKey);
            Active(false);
        }
    }
}
