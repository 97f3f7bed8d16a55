/*
 * Runs a state machine that always holds exactly one state. Switching calls Exit on the old state,
 * stores the new one, and then calls Enter so the new state learns its flag and its machine. One
 * static Idle instance is shared by every machine and serves as both the start state and the
 * fallback. Flags come from a fixed type-to-flag table and back the IsIdle and IsBuildingFaci
 * checks.
 */
using System;
using System.Collections.Generic;

namespace Dravinix.Mnplt
{
    internal class Idle : MnpltState
    {
        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }

    public abstract class MnpltState
    {
        public abstract void Execute();
        public abstract void Exit();
        public MnpltStateFlag StateFlag { get; private set; }
        protected MnpltStateMachine _machine;
        private VelviVo.AbstractPage _bindPage;

        /// <summary>
        /// The machine calls this after the state is already current; types missing from the flag
        /// table get None.
        /// </summary>
        public virtual void Enter(MnpltStateMachine machine)
        {
            StateFlag = MnpltStateFlagUtils.GetFlag(GetType());
            _machine = machine;
        }

        /// <summary>
        /// Hides the page and clears the field, so a repeat call does nothing.
        /// </summary>
        protected void HideBindPage()
        {
            if (_bindPage != null)
            {
                _bindPage.Hide(true);
                _bindPage = null;
            }
        }
    }

    public static class MnpltStateFlagUtils
    {
        private static readonly Dictionary<Type, MnpltStateFlag> StateFlagDict;

        public static bool IsIdle(this MnpltStateFlag flag) => flag.HasFlag(MnpltStateFlag.Idle);

        static MnpltStateFlagUtils()
        {
            StateFlagDict = new Dictionary<Type, MnpltStateFlag>
            {
                { typeof(Idle), MnpltStateFlag.Idle },
                { typeof(SelectFacility), MnpltStateFlag.SelectFacility },
                { typeof(BuildFacility), MnpltStateFlag.BuildFacility },
            };
        }

        /// <summary>
        /// The lookup uses the exact type, so a subclass of a listed state gets None.
        /// </summary>
        public static MnpltStateFlag GetFlag(Type type)
        {
            return StateFlagDict.GetValueOrDefault(type, MnpltStateFlag.None);
        }
    }

    public class MnpltStateMachine
    {
        /// <summary>
        /// Static and shared by all machines; its _machine field points to whichever machine
        /// entered it last.
        /// </summary>
        private static readonly Idle IdleState = new Idle();
        public MnpltMgr MnpltMgr { get; private set; }
        public bool IsIdle => CurrentState.StateFlag.HasFlag(MnpltStateFlag.Idle);

        public bool IsBuildingFaci => CurrentState.StateFlag.HasFlag(MnpltStateFlag.BuildFacility);

        public bool IsDraggingFacility => CurrentState is IDraggingFacility draggingState && draggingState.IsDraggingFacility;

        public MnpltState CurrentState { get; private set; } = IdleState;

        public MnpltStateMachine(MnpltMgr mgr)
        {
            MnpltMgr = mgr;
            // CurrentState already starts as IdleState, so construction runs Idle's Exit and then
            // its Enter.
            EnterState(IdleState);
        }

        /// <summary>
        /// Null is rejected before Exit, so the current state is kept. Entering the same state
        /// object again still runs Exit and then Enter on it.
        /// </summary>
        public void EnterState(MnpltState state)
        {
            if (state == null)
            {
                throw new Exception("MnpltStateMachine, 不能进入空状态");
            }

            // 退出当前状态
            CurrentState.Exit();

            // 切换到新状态
            CurrentState = state;
            state.Enter(this);
        }

        public void Execute()
        {
            CurrentState.Execute();
        }

        public void ExitCurrentState()
        {
            EnterState(IdleState);
        }

        /// <summary>
        /// Matches the exact type only; a derived state type returns false.
        /// </summary>
        public bool IsInState<T>() => CurrentState.GetType() == typeof(T);

        public T GetCurrentStateAs<T>() where T : MnpltState
        {
            return CurrentState as T;
        }

        /// <summary>
        /// Compares sorted copies, so order doesn't matter: [3,1,2] matches [2,3,1], but [1,1,2]
        /// doesn't match [1,2,2]. Null or unequal counts give false.
        /// </summary>
        private static bool IsSameValue(IList<int> list1, IList<int> list2)
        {
            if (list1 == null || list2 == null || list1.Count != list2.Count)
            {
                return false;
            }

            var l1 = new List<int>(list1);
            var l2 = new List<int>(list2);

            if (l1.Count != l2.Count)
            {
                return false;
            }

            l1.Sort();
            l2.Sort();

            for (var i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls are dropped unless the symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DebugSwitch_LogSelectUnitSyncDetail")]
        public static void LogSelectUnitSyncDetail(string message)
        {
        }
    }
}
