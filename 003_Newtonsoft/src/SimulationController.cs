/*
 * Plays back a precomputed run of an action tree as coroutines, one board state at a time.
 * StartSimulation evaluates every step up front, counts the move steps, records whether the final
 * board is a victory, leaves a single hero object and starts Continue. Each Continue plays one
 * step: a move hands control to the hero and resumes when OnTileEnter starts the next Continue,
 * while any other action waits ConditionalWait and starts Continue itself. The step list and index
 * are static, so CurrentGameBoard, PreviousGameBoard and the tutorial stepping methods all read
 * the same shared playback position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core;
using Radiant.Core.ActionTree;
using Radiant.Core.Conditon;
using Radiant.Core.Actions;
using UnityEngine;

public class SimulationController : MonoBehaviour
{
    #region steps

    /// <summary>
    /// Holds the steps from the latest StartSimulation; _stepIndex is the index of the next step to
    /// play, so _stepIndex - 1 is the step last shown.
    /// </summary>
    private static List<ActionTree<BoxesGameBoard, ABoxesAction>.StateActionPair> _executionSteps;
    private static int _stepIndex;

    #endregion

    #region UnityHero update

    private UnityHero _hero;
	private BoxesActionTree<AToken> _tree;
    private CameraController _cameraController;

    #endregion

    #region Callbacks

    private System.Action _onDoneCallback;
    private AToken _currentToken;


    #endregion

    [Range(0.2f, 2.0f)]
    public float SimulationWaitTime = 0.5f;

    [Range(0.1f, 2.0f)]
    public float MoveTime = 0.5f;


    [Range(0.0f, 2.0f)]
    public float ConditionalWait = 0.0f;

    [Range(0.0f, 2.0f)]
    public float WaitOnLastTile = 0.0f;

    #region private fiels

    /// <summary>
    /// Move steps not yet started; Continue decrements it per move, sets IsLastStep at 1 and takes
    /// the ending path at 0.
    /// </summary>
    private int _moveStepsCount;

    #endregion
    public bool UserInterrupted { get; private set; }
    public bool PauseSimulation { get; set; }
    public bool IsSimulating { get; internal set; }

    public static bool IsLastStep { get; private set; }
    public static BoxesGameBoard CurrentGameBoard
    {
        get
        {
            // Before any step has played (_stepIndex 0) this falls back to
            // GameController.GameBoard; with _stepIndex 3 it returns step 2's board.
            var currentStep = _stepIndex - 1;
            return (currentStep >= 0)
                ? _executionSteps[_stepIndex - 1].GameBoard
                : GameController.GameBoard;
        }
    }


    public static BoxesGameBoard PreviousGameBoard
    {
        get
        {
            // Looks one step further back, so it falls back while _stepIndex is 0 or 1.
            var previousStep = _stepIndex - 2;
            return (previousStep >= 0)
                ? _executionSteps[previousStep].GameBoard
                : GameController.GameBoard;
        }
    }


    /// <summary>
    /// Occures when step  is token
    /// </summary>
    public event Action<AToken> OnSimulationStepToken;


    void Awake()
    {
        _cameraController = FindObjectOfType<CameraController>();
    }

    #region moving methods

    public IEnumerator Continue(bool pauseInbetween = true)
    {
        // At 1 the final move is still played below. At 0 every move is done: one remaining
        // non-move step, if any, only raises the token event, then the run ends after
        // WaitOnLastTile plus SimulationWaitTime.
        if(_moveStepsCount == 1)
        {
            IsLastStep = true;
        }
        else if(_moveStepsCount == 0)
        {
            if(_executionSteps.Count > _stepIndex)
            {
                var action = _executionSteps[_stepIndex++].Action;
                if(action is MoveAction == false && _tree.ActionToTokenMap.ContainsKey(action))
                {
                    _currentToken = _tree.ActionToTokenMap[action];
                    CallOnStimulationStepToken();
                }
            }

            yield return new WaitForSeconds(WaitOnLastTile + SimulationWaitTime); 
            EndSimulation(false);
            yield break;
        }

        if(pauseInbetween)
        {
            yield return new WaitForSeconds(SimulationWaitTime);
        }

        // Polls once per frame until PauseSimulation is cleared.
        while(PauseSimulation)
        {
            yield return new WaitForEndOfFrame();
        }

        // Stops here if EndSimulation ran during the waits above.
        if(IsSimulating == false)
        {
            yield break;
        }
        if(_currentToken != null)
        {
            _currentToken.ExecutionEnds();
        }

        if(_stepIndex == _executionSteps.Count)
        {
            yield return new WaitForSeconds(WaitOnLastTile);
            EndSimulation(false);
            yield break;
        }


        var next = _executionSteps[_stepIndex++];
        // The board is published before the step's token is started and reported.
        GameController.NotifyBoardUpdate(next.GameBoard);

        if(_tree.ActionToTokenMap.ContainsKey(next.Action))
        {
            _currentToken = _tree.ActionToTokenMap[next.Action];
            _currentToken.ExecutionStarts();

            CallOnStimulationStepToken();
        }

        // A move does not start the next Continue here; the following step begins only when
        // OnTileEnter is called.
        if(next.Action is MoveAction)
        {
            _moveStepsCount--;

            var direction = ActionTypeToDirection(next.Action.Type);
            var newLocation = next.GameBoard.HeroLocation;

            _hero.MoveToTile(newLocation, direction, MoveTime);
        }
        else
        {
            yield return new WaitForSeconds(ConditionalWait);
            // Passing false skips the SimulationWaitTime pause between consecutive non-move steps.
            StartCoroutine(Continue(false));
        }
    }

    private void CallOnStimulationStepToken()
    {
        if(OnSimulationStepToken != null)
        {
            OnSimulationStepToken(_currentToken);
        }

    }
    
    public void EndSimulation(bool wasInterrupted)
    {
        // Only the first call after an interruption acts: passing true sets UserInterrupted, so
        // later calls, such as a coroutine reaching the end, do nothing until StartSimulation
        // clears the flag.
        if(UserInterrupted == false)
        {
            if(_currentToken != null)
            {
                _currentToken.ExecutionEnds();
            }

            HiroPortraitController.EndSimulation();



            UserInterrupted = wasInterrupted;

            _cameraController.StopPlayMode();

            if(_onDoneCallback != null)
            {
                _onDoneCallback();
            }

            IsSimulating = false;

            Managers.InputManager.RemoveUndo(BackButtonPressed);
            // Undo is blocked now and re-enabled through Utils.Wait with an argument of 1.
            Managers.InputManager.AllowUndo = false;

            StartCoroutine(Utils.Wait(1, () => Managers.InputManager.AllowUndo = true));
        }
    }

    public void OnTileEnter()
    {
        if(IsSimulating)
        {
            StartCoroutine(Continue());
        }
    }

    public void BackButtonPressed()
    {
        EndSimulation(true);
    }

    public void StartSimulation(BoxesActionTree<AToken> actionTree, BoxesGameBoard board, Action onDoneCallback)
    {
        if(board == null)
        {
            throw new ArgumentNullException("board");
        }

        if(actionTree == null)
        {
            throw new ArgumentNullException("actionTree");
        }

        HiroPortraitController.StartSimulation();
        IsSimulating = true;

        _tree = actionTree;

        // The whole run is evaluated here; playback only walks this list.
        _executionSteps = actionTree.Perform(board).ToList();

        //count is ok
        _moveStepsCount = _executionSteps.Count(i => i.Action is MoveAction);

        _stepIndex = 0;

        _onDoneCallback = onDoneCallback;

        Managers.InputManager.PushUndo(BackButtonPressed);

        // Last() throws if Perform returned no steps, so a run needs at least one step.
        var last = _executionSteps.Last().GameBoard;

        IsLastStep = false;

        GameController.IsCorrectSolution = BoxesActionTree.InVictoryState(last);

        UnityBoard.ClearTrail();

        // The hero is taken from the starting tile; every other tile's UnityHero is destroyed so
        // only this one is animated.
        var tile = UnityBoard.AllTiles[board.HeroLocation];
        tile.SpawnTrail();

        _hero = tile.GetComponentInChildren<UnityHero>();

        var hiros = from t in UnityBoard.AllTiles
                    select new
                    {
                        tile = t,
                        hiro = t.Value.GetComponentInChildren<UnityHero>()
                    } into a
                    where a.hiro != null && _hero != a.hiro
                    select a.hiro;

        foreach(var hiro in hiros)
        {
            DestroyImmediate(hiro.gameObject);
        }

        if(_cameraController)
        {
            _cameraController.StartPlayMode(_hero.GeoTransform);
        }

        StartCoroutine(Continue());

        UserInterrupted = false;
    }

    /// <summary>
    /// Unknown types are logged and give Direction.None.
    /// </summary>
    private static Direction ActionTypeToDirection(ActionType moveAction)
    {
        // Forward, Right, Backward and Left map to North, East, South and West.
        switch(moveAction)
        {
            case ActionType.Backward:
                return Direction.South;
            case ActionType.Left:
                return Direction.West;
            case ActionType.Forward:
                return Direction.North;
            case ActionType.Right:
                return Direction.East;
        }
        Debug.Log("Could not convert move action to direction.");
        return Direction.None;
    }
    #endregion

    #region Continue Debug Methods


    public bool CheckCurrentCondition()
    {
        // Checks the condition of the step last shown on that step's own board; it needs
        // _stepIndex of at least 1 and a conditional action there, since the as cast gives null
        // otherwise.
        var state = _executionSteps[_stepIndex - 1];
        var conditinoal = state.Action as IConditionalAction<BoxesGameBoard,BoxesConditional>;

        return conditinoal.Condition.CheckCondition(state.GameBoard);
    }
    /// <summary>
    /// This methond exists to allow tutorial scene to step sstate by state
    /// </summary>
    /// <returns></returns>
    public AToken StepNext()
    {
        // Unlike Continue, the index is advanced before reading, and the board is mapped directly
        // without animation; the action must be present in ActionToTokenMap.
        _stepIndex++;
        var state = _executionSteps[_stepIndex];
        UnityBoard.MapOntoUnityBoard(state.GameBoard);
        return _tree.ActionToTokenMap[state.Action];
    }

    public AToken StepPrevious()
    {
        // Mirrors StepNext, moving back one step and showing that step's board.
        _stepIndex--;
        var state = _executionSteps[_stepIndex];
        UnityBoard.MapOntoUnityBoard(state.GameBoard);
        return _tree.ActionToTokenMap[state.Action];
    }

    #endregion
}
