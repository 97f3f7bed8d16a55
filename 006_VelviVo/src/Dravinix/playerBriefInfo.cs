/*
 * Abstract base holding a player's summary fields: id, alias, experience, avatar, medal count and
 * team id, name and avatar, with no behavior.
 */
using System;
using PageTransition;
using UnityEngine;
using VelviVo;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public abstract class PlayerBriefInfo
    {
        public int id;
        public string UserAlias;
        public int Exp;
        public string Avatar;
        public int Medal;
        public int TeamId;
        public string TeamName;
        public string TeamAvatar;
    }
}
