// The game's own keys of realtime group data: byte codes whose decimal text is the key (own code written from its users; values follow CloudMsgKey and GroupUtils).
namespace Dravinix.Realtime
{
    /// <summary>
    /// The same code reached through different classes is the same dictionary entry: 7 is the name
    /// in five classes, and 177 the avatar in six. Change such a code in every class at once.
    /// </summary>
    public static class OPTKParamKey
    {
        /// <summary>
        /// Json writes byte keys as decimal text, so this key appears as "7".
        /// </summary>
        public const byte ALIAS = 7;
        public const byte AVATAR = 177;
        public const byte EQUIPPED_EGG_PLANE = 56;
        public const byte EQUIPPED_PLANE = 149;
        public const byte EQUIPPED_WEAPON1 = 189;
        public const byte EQUIPPED_WEAPON2 = 190;
        public const byte IS_AUTHENTICATED = 139;
        public const byte IS_VIP = 179;
        public const byte MEDAL = 182;
        public const byte SESSION_ID = 217;
    }

    public static class PropKey
    {
        public const byte Camp = 37;
        public const byte ClanRank = 140;
        public const byte MMR = 141;
        public const byte Spectator = 228;
    }

    public static class ActorProperty
    {
        public const byte AvatarCode = 177;
        /// <summary>
        /// Same code as OPTKParamKey.SESSION_ID.
        /// </summary>
        public const byte ClientId = 217;
        public const byte IsSpectator = 228;
        public const byte Level = 191;
        /// <summary>
        /// Pic and AvatarCode share 177 and read the same entry.
        /// </summary>
        public const byte Pic = 177;
        public const byte PlayerName = 7;
        public const byte Ready = 111;
        public const byte TeamId = 69;
    }

    public static class DeclarationField
    {
        public const byte Avatar = 177;
        public const byte Camp = 37;
        public const byte CurPersonalAvatar = 180;
        /// <summary>
        /// 189 and 190 are also OPTKParamKey.EQUIPPED_WEAPON1 and EQUIPPED_WEAPON2.
        /// </summary>
        public const byte CurrentBullet = 189;
        public const byte CurrentPlane = 149;
        public const byte CurrentSidewinderBullet = 190;
        public const byte OwnerId = 52;
        public const byte PlayerName = 7;
        /// <summary>
        /// 228 is also the spectator/status code in PropKey, ActorProperty, GroupMemberInfoDataType
        /// and Property.
        /// </summary>
        public const byte PlayerType = 228;
        public const byte Pos = 163;
        /// <summary>
        /// Same code as GroupDeclarInfoCode.SeasonChampion.
        /// </summary>
        public const byte Privilege = 185;
        public const byte Ready = 111;
        public const byte ServerCreateTime = 142;
        public const byte TeamId = 69;
        public const byte TeamName = 181;
        public const byte Title = 147;
        public const byte Vip = 179;
    }

    public static class GroupDeclarInfoCode
    {
        public const byte Camp = 37;
        public const byte Content = 148;
        public const byte PlayerAlias = 7;
        public const byte PlayerAvatar = 177;
        public const byte PlayerId = 52;
        /// <summary>
        /// A different code from ActorProperty.Level (191).
        /// </summary>
        public const byte PlayerLevel = 62;
        public const byte SeasonChampion = 185;
        public const byte TeamAvatar = 180;
        public const byte TeamId = 69;
        public const byte TeamName = 181;
        public const byte TeamTitle = 147;
        public const byte Vip = 179;
    }

    public static class PlayerActorProperty
    {
        public const byte Name = 7;
        public const byte PlayerId = 52;
        public const byte Position = 163;
        public const byte Ready = 111;
    }

    public static class PlayerAttr
    {
        public const byte Camp = 37;
    }

    public static class ActorPropertyKeyCode
    {
        public const byte Ready = 111;
    }

    public static class GroupMemberInfoDataType
    {
        public const byte AvatarName = 177;
        public const byte Camp = 37;
        public const byte IsSpectator = 228;
    }

    public static class Property
    {
        public const byte Avatar = 177;
        public const byte Camp = 37;
        public const byte Status = 228;
        public const byte TeamId = 69;
    }

    /// <summary>An actor's status in a group: fighting or spectating.</summary>
    public static class NetPlayerStatus
    {
        /// <summary>
        /// These are int values, not byte keys.
        /// </summary>
        public const int Normal = 0;
        public const int Spectator = 1;
    }

    /// <summary>A friendly group's plane-category and weapon restriction (weapons: 0 or the 1-based index).</summary>
    public static class RestrictionLimit
    {
        /// <summary>
        /// 0 means no restriction; weapons store a 1-based index, so the first weapon is 1.
        /// </summary>
        public const int NoLimitation = 0;
        public const int Normal = 1;
        public const int Elite = 2;
        public const int Flagship = 3;
        public const int Ace = 4;
    }
}
