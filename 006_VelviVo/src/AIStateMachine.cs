/*
 * Owns one entity's AI states and routes each frame's update. machineExcute polls the global
 * states in list order. The first one that returns true takes the frame, and the current state
 * runs only when none does. Move states are created lazily, one per AIMoveStateType, and cached,
 * so each instance is reused and relies on AIEnter to reset itself. The search and fire states are
 * likewise created once. ChangeMoveToState may swap a requested type for its mirrored counterpart
 * before the lookup.
 */
using Dravinix;
using UnityEngine;
using System.Collections.Generic;
public class AIStateMachine
{
    private State currentState;
    /// <summary>
    /// The global state that won the latest frame, kept so that a different winner can interrupt
    /// it. Only a new winner replaces it, and nothing clears it when no global state fires.
    /// </summary>
    private AIGlobalState _lastGlobalState;
    private AIEntity ownerEntity;
    private SearchTargetState searchTargetState;
    private CannonFireState fireCannonState;
    private FireState fireMissileState;

    private List<AIGlobalState> globalStateList = new List<AIGlobalState>();
    private Dictionary<AIMoveStateType, AIMoveStateBeta> moveStateDic = new Dictionary<AIMoveStateType, AIMoveStateBeta>(new AIMoveStateTypeComparer());
    public List<AIGlobalState> GlobalStateList
    {
        get { return globalStateList; }
    }

    public AIGlobalState LastGlobalState
    {
        get { return _lastGlobalState; }
    }

    public AIStateMachine(AIEntity ownerEntity)
    {
        this.ownerEntity = ownerEntity;

        moveStateDic.Clear();
    }

    public void ChangeMoveToState(AIMoveStateType moveStateType)
    {
        // The type is mirrored before the cache lookup, so the cache is keyed by the modified
        // type.
        AIMoveStateType modifiedStateType = ModifyStateType(moveStateType);
        AIMoveStateBeta newMoveState = GetOrCreateMoveState(modifiedStateType);
        ChangeState(newMoveState);
    }

    private AIMoveStateBeta GetOrCreateMoveState(AIMoveStateType moveStateType)
    {
        AIMoveStateBeta state = null;
        if (!moveStateDic.TryGetValue(moveStateType, out state))
        {
            state = CreateMoveState(moveStateType);
            // The caller's key is cached. For an unknown type this stores the fallback state,
            // initialised as FAR_MEDIUM_CROSS_MINUS, under the invalid key.
            moveStateDic[moveStateType] = state;
        }
        return state;
    }

    private AIMoveStateBeta CreateMoveState(AIMoveStateType moveStateType)
    {
        AIMoveStateBeta state = null;

        // All FAR types share AIMs_far. All MID types, including BACK, STRAIGHT and VERTICAL,
        // share AIMs_mid. NEAR_STRAIGHT and NEAR_VERTICAL use plain AIMs_near.
        switch (moveStateType)
        {
            case AIMoveStateType.FAR_BIG_CROSS_PLUS:
            case AIMoveStateType.FAR_BIG_CROSS_MINUS:
            case AIMoveStateType.FAR_BIG_VERTICAL_PLUS:
            case AIMoveStateType.FAR_BIG_VERTICAL_MINUS:
            case AIMoveStateType.FAR_BIG_HORIZONTAL_FRONTPLUS:
            case AIMoveStateType.FAR_BIG_HORIZONTAL_FRONTMINUS:
            case AIMoveStateType.FAR_MEDIUM_CROSS_PLUS:
            case AIMoveStateType.FAR_MEDIUM_CROSS_MINUS:
            case AIMoveStateType.FAR_MEDIUM_VERTICAL_PLUS:
            case AIMoveStateType.FAR_MEDIUM_VERTICAL_MINUS:
            case AIMoveStateType.FAR_MEDIUM_HORIZONTAL_FRONTPLUS:
            case AIMoveStateType.FAR_MEDIUM_HORIZONTAL_FRONTMINUS:
                state = new AIMs_far();
                break;
            case AIMoveStateType.MID_BIG_CROSS_PLUS:
            case AIMoveStateType.MID_BIG_CROSS_MINUS:
            case AIMoveStateType.MID_BIG_VERTICAL_PLUS:
            case AIMoveStateType.MID_BIG_VERTICAL_MINUS:
            case AIMoveStateType.MID_BIG_HORIZONTAL_FRONTPLUS:
            case AIMoveStateType.MID_BIG_HORIZONTAL_FRONTMINUS:
            case AIMoveStateType.MID_MEDIUM_CROSS_PLUS:
            case AIMoveStateType.MID_MEDIUM_CROSS_MINUS:
            case AIMoveStateType.MID_MEDIUM_VERTICAL_PLUS:
            case AIMoveStateType.MID_MEDIUM_VERTICAL_MINUS:
            case AIMoveStateType.MID_MEDIUM_HORIZONTAL_FRONTPLUS:
            case AIMoveStateType.MID_MEDIUM_HORIZONTAL_FRONTMINUS:
            case AIMoveStateType.MID_SMALL_CROSS_PLUS:
            case AIMoveStateType.MID_SMALL_CROSS_MINUS:
            case AIMoveStateType.MID_SMALL_VERTICAL_PLUS:
            case AIMoveStateType.MID_SMALL_VERTICAL_MINUS:
            case AIMoveStateType.MID_SMALL_HORIZONTAL_FRONTPLUS:
            case AIMoveStateType.MID_SMALL_HORIZONTAL_FRONTMINUS:
            case AIMoveStateType.MID_BIG_HORIZONTAL_BACKPLUS:
            case AIMoveStateType.MID_BIG_HORIZONTAL_BACKMINUS:
            case AIMoveStateType.MID_MEDIUM_HORIZONTAL_BACKPLUS:
            case AIMoveStateType.MID_MEDIUM_HORIZONTAL_BACKMINUS:
            case AIMoveStateType.MID_SMALL_HORIZONTAL_BACKPLUS:
            case AIMoveStateType.MID_SMALL_HORIZONTAL_BACKMINUS:
            case AIMoveStateType.MID_STRAIGHT:
            case AIMoveStateType.MID_VERTICAL:
                state = new AIMs_mid();
                break;
            case AIMoveStateType.NEAR_LEFTCIRCLE:
                state = new AIMs_near_leftCircle();
                break;
            case AIMoveStateType.NEAR_LEFTSPIRAL:
                state = new AIMs_near_leftSpiral();
                break;
            case AIMoveStateType.NEAR_LEFTFLEE:
                state = new AIMs_near_leftFlee();
                break;
            case AIMoveStateType.NEAR_RIGHTCIRCLE:
                state = new AIMs_near_rightCircle();
                break;
            case AIMoveStateType.NEAR_RIGHTSPIRAL:
                state = new AIMs_near_rightSpiral();
                break;
            case AIMoveStateType.NEAR_RIGHTFLEE:
                state = new AIMs_near_rightFlee();
                break;
            case AIMoveStateType.NEAR_STRAIGHT:
            case AIMoveStateType.NEAR_VERTICAL:
                state = new AIMs_near();
                break;
            case AIMoveStateType.ETC_LEFTCROSS:
                state = new AIMs_etc_leftCross();
                break;
            case AIMoveStateType.ETC_RIGHTCROSS:   
                state = new AIMs_etc_rightCross();
                break;
            // An unknown type logs an error and falls back to a generic AIMoveStateGen.
            default:
                Debug.LogError("invalid state: "+ moveStateType);
                moveStateType = AIMoveStateType.FAR_MEDIUM_CROSS_MINUS;
                state = new AIMoveStateGen();
                break;
        }

        // The instance is cached, so this type stays with it for life.
        state.InitMoveState(moveStateType);
        return state;
    }

    /// <summary>
    /// Returns the requested type unchanged when there is no target or config entry, keepTrend is
    /// off, or no symmetric type exists. Otherwise it may pick between the type and its
    /// symStateType.
    /// </summary>
    private AIMoveStateType ModifyStateType(AIMoveStateType originStateType)
    {
        AIMoveStateType modifiedStateType = originStateType;

        Transform targetTransform = ownerEntity.targetTransform;
        if (targetTransform == null)
        {
            return modifiedStateType;
        }

        AIMoveStateParam cfgData = CfgDataCollection.GetAIMoveStateParamCfgData().GetParam(originStateType);
        if (cfgData == null || cfgData.keepTrend == false || cfgData.symStateType == AIMoveStateType.NONE)
        {
            return modifiedStateType;
        }

        const int RELATIVE_POS_LEFT = 1;
        const int RELATIVE_POS_RIGHT = 2;

        int relativePos = RELATIVE_POS_LEFT;
        Vector3 selfForward = ownerEntity.AIObj.transform.forward;
        Vector3 targetRight = targetTransform.right;
        // A positive dot product means the plane heads toward the target's right side (2). Zero or
        // negative counts as left (1).
        if (Vector3.Dot(selfForward, targetRight) > 0)
        {
            relativePos = RELATIVE_POS_RIGHT;
        }
        else
        {
            relativePos = RELATIVE_POS_LEFT;
        }

        float nearPosProb = CfgDataCollection.GetAIMoveStateParamCfgData().GetAiKeepDirProb(ownerEntity.intelligent);
        int cfgDataDirFlag = cfgData.dirFlag;

        // Whichever of the pair has a dirFlag matching that side is "near", and the other is
        // "away".
        AIMoveStateType nearStateType = cfgDataDirFlag == relativePos ? cfgData.msType : cfgData.symStateType;
        AIMoveStateType awayStateType = cfgDataDirFlag == relativePos ? cfgData.symStateType : cfgData.msType;

        // Example: heading to the target's right, a type with dirFlag 1 and a keep probability of
        // 0.7 yields its symStateType about 70% of the time.
        modifiedStateType = Random.Range(0, 1f) < nearPosProb ? nearStateType : awayStateType;

        return modifiedStateType;
    }

    public void EnterSearchTargetState()
    {
        if (searchTargetState == null)
        {
            searchTargetState = new SearchTargetState();
        }
        ChangeState(searchTargetState);
    }

    public void EnterFireCannonState()
    {
        if (fireCannonState == null)
        {
            fireCannonState = new CannonFireState();
        }
        ChangeState(fireCannonState);
    }

    public void EnterFireMissileState()
    {
        if (fireMissileState == null)
        {
            fireMissileState = new MissileFireStateAI();
        }
        ChangeState(fireMissileState);
    }

    /// <summary>
    /// The old state exits before the new one enters. Re-entering the same state runs Exit and then
    /// Enter on one instance, and a null state fails at AIEnter.
    /// </summary>
    public void ChangeState(State state)
    {
        if (currentState != null)
        {
            currentState.AIExit(ownerEntity);
        }

        SetCurrentState(state);

        //execute the new state method
        currentState.AIEnter(ownerEntity);
    }

    public void machineExcute()
    {
        for (int i=0; i<globalStateList.Count; i++)
        {
            AIGlobalState globalState = globalStateList[i];
            // Null entries are skipped, and earlier entries take priority over later ones.
            if (globalState != null && globalState.AIExcute(ref ownerEntity) == true)
            {
                // Interrupt is called only when the winner changes and an earlier winner exists.
                if (_lastGlobalState != globalState && _lastGlobalState != null)
                {
                    _lastGlobalState.Interrupt(ownerEntity);
                }

                _lastGlobalState = globalState;
                // Each frame this state wins, the search state is exited and entered again.
                if (globalState is TargetNullStateSingle)
                {
                    EnterSearchTargetState();
                }
                return;
            }
        }

        // The current state's return value is not used here.
        if (currentState != null)
        {
            currentState.AIExcute(ref ownerEntity);
        }
    }

    /// <summary>
    /// Adding a state twice makes it polled twice per frame.
    /// </summary>
    public void AddGlobalState(AIGlobalState globalState)
    {
        globalStateList.Add(globalState);
    }

    /// <summary>
    /// Sets the state without calling AIExit or AIEnter, unlike ChangeState.
    /// </summary>
    public void SetCurrentState(State state)
    {
        currentState = state;
    }

    public State getCurrentState()
    {
        return currentState;
    }

    /// <summary>
    /// Calls AIEnter on every registered global state in list order.
    /// </summary>
    public void EnterAllGlobalState()
    {
        for (int i = 0; i < globalStateList.Count; ++i)
        {
            globalStateList[i].AIEnter(ownerEntity);
        }
    }
}
