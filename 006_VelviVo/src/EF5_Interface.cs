/*
 * Interfaces for per-frame updated, unloadable instances, for in-game label text, hint and colour
 * with alpha, for AI ids, for online status with a player id, and for twinkle effects with an
 * optional duration.
 */
using UnityEngine;

public interface IDynamicInstance
{
    void OnUpdate(bool stateChange, Camera camera, bool debugColor);
    AbstractInstanceObjs Obj { get; }
    void Unload();
}

public interface IInGameLabelItemContext
{
    string Hint { get; set; }
    bool VisableHint { get; set; }
    float Alpha { get; set; }
    string BossTalk { get; set; }
    string SubHint { get; set; }
    Color ColorAlpha { get; set; }
}

public interface INpcAction
{
    int AIId { get; }
}

public interface IOnlineState
{
    int IsOnline { get; }
    int PlayerId { get; }
}

public interface ITwinkleEffect
{
    void Twinkle();
    void Twinkle(float sustain);
    void AudoHide();
}
