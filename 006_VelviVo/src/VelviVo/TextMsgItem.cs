/*
 * Extends the chat message base with bindable fields for a text message: the sender alias, the
 * message body, the team title and whether it shows, a VIP flag, and an alias type. The property
 * objects are protected, so derived message views can use them directly, while TranslateMsg is a
 * plain auto-property that has no Property object behind it.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public abstract class TextMsgItem: MsgItem
    {
        public string Alias {
            get { return _privateAliasProperty.GetValue();}
            set { _privateAliasProperty.SetValue(value);}
        }

        public string Msg {
            get { return _privateMsgProperty.GetValue();}
            set { _privateMsgProperty.SetValue(value);}
        }

        public string TeamTitle {
            get { return _privateTeamTitleProperty.GetValue();}
            set { _privateTeamTitleProperty.SetValue(value);}
        }

        public bool ShowTeamTitle {
            get { return _privateShowTeamTitleProperty.GetValue();}
            set { _privateShowTeamTitleProperty.SetValue(value);}
        }

        public bool IsVip {
            get { return _privateIsVipProperty.GetValue();}
            set { _privateIsVipProperty.SetValue(value);}
        }

        public int AliasType {
            get { return _privateAliasTypeProperty.GetValue();}
            set { _privateAliasTypeProperty.SetValue(value);}
        }

        /// <summary>
        /// Unlike the other members, this value is not held in a Property object.
        /// </summary>
        public string TranslateMsg { get; set; }
        
        protected readonly Property<string> _privateAliasProperty = new Property<string>();
        protected readonly Property<string> _privateMsgProperty = new Property<string>();
        protected readonly Property<string> _privateTeamTitleProperty = new Property<string>();
        protected readonly BoolProperty _privateShowTeamTitleProperty = new BoolProperty();
        protected readonly BoolProperty _privateIsVipProperty = new BoolProperty();
        protected readonly IntProperty _privateAliasTypeProperty = new IntProperty();
    }
}
