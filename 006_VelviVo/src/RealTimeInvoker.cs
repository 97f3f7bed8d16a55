// The game's own helper: runs a callback after a delay in real time (ignoring time scale), through Dravinix.Invoker.
using System;
using Dravinix;

public static class RealTimeInvoker
{
    public static int InvokeDelay(Action callback, float delay) => MonoSingletonAC<Invoker>.Inst.InvokeDelayRealTime(callback, delay);
}
