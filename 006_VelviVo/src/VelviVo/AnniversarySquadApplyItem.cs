/*
 * Backs one row of a squad application list and sends the decision for that applicant to the
 * server. Both taps send the same request with JoinPlayerId and a flag, 0 to refuse and 1 to
 * agree, and both hand the reply to HandleResult.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AnniversarySquadApplyItem : UIBinding.ItemContext
    {
        #region binding
        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value); }
        }

        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }

        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value); }
        }

        /// <summary>
        /// Plain field filled by the list page; it identifies the applicant in the request.
        /// </summary>
        public int JoinPlayerId;
        
        private readonly UIBinding.Property<string>        _privateAvatarProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privateNameProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<int>        _privateLevelProperty = 
            new UIBinding.Property<int>();
        #endregion

        /// <summary>
        /// async void: the awaited result is handled here, and nothing is returned to the caller.
        /// </summary>
        public async void OnTapRefuse()
        {
            var result = await Client.BlockedRequest("AnniversaryEventLogic:HandlerApply", 
                JoinPlayerId, 0);
            HandleResult(result);
        }

        public async void OnTapAgree()
        {
            var result = await Client.BlockedRequest("AnniversaryEventLogic:HandlerApply",
                JoinPlayerId, 1);
            HandleResult(result);
        }

        private void HandleResult(JsonRPCResult result)
        {
            // A squadHandleResult of 1 shows the tip that the applicant already joined another
            // squad; other values show no message.
            if (DataUtil.TryGetInt(result, "squadHandleResult") == 1)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyJoinOtherSquadTip");
            }
        }
    }
}
