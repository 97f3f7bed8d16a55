// The start guide's named hangar steps that MapUIPage checks (own code from the callers).
using System;
using Dravinix;

namespace VelviVo
{
    public static class StartGuideUI
    {
        public static class Step
        {
            /// <summary>TutorialStep.Chassis_GoForge once that step is in TutorialStep; until then a value no step has.</summary>
            public static readonly TutorialStep Chassis_GoForge =
                Enum.TryParse("Chassis_GoForge", out TutorialStep s) ? s : (TutorialStep)(-1);
        }
    }
}
