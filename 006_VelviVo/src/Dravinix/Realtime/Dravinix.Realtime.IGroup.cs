using System.Threading.Tasks;
using Dravinix.Base.EF5;
using System.Collections.Generic;

namespace Dravinix.Realtime
{
    /// <summary>
    /// 房间必须有的，GroupID 和 是否有效 访问权限
    /// IGroup 之下可能分为 FishGroup和 PhotonGroup ，他们各自需要的额外访问权今后在各自的类型里实现
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Every room provides these members whatever the room type below it.
        /// </summary>
        string Id { get; }

        GameMode GameMode { get; }

        ActMode ActMode { get; }

        /// <summary>
        /// Nested dictionaries keyed by string, one inner property map per key.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> ActorProperties { get; }

        /// <summary>
        /// 是否为友谊赛房间
        /// </summary>
        bool IsFriendlyBattle { get; }

        int PlayerCount { get; }

        /// <summary>
        /// Counts only players in the given camp, not all of PlayerCount.
        /// </summary>
        int GetSameCampPlayerCount(Camp camp);

        /// <summary>
        /// 设置房间(跟玩家操作无关的)自定义属性
        /// id, GameMode
        /// </summary>
        /// <param name="actorProperty"></param>
        /// <returns></returns>
        Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty);

        /// <summary>
        /// Asynchronous; callers await the CommandResult to learn the outcome.
        /// </summary>
        Task<CommandResult> RemovePlayer(string kickClientId);
    }

    /// <summary>
    /// 可旁观世界room会实现这些东西
    /// </summary>
    public interface ISpectatedGroup
    {
        /// <summary>
        /// Kept apart from IGroup so only rooms that allow spectating take it on.
        /// </summary>
        bool AllowSpectator { get; }

        int SpectatorCount { get; }

        /// <summary>
        /// Asynchronous; AllowSpectator should only be trusted after the result is awaited.
        /// </summary>
        Task<CommandResult> SetGroupAllowSpectator(bool allow);
    }
}
