using System.Collections.Generic;
using UnityEngine;
using FenleLio.UI;

/// <summary>
/// Reads the local player's strokes (press, drag, release) while the fight accepts input and turns each finished
/// stroke into a move. A stroke that is one of the hero's signs goes to the PointCloudGestureSample; any other
/// stroke is matched against the swipes in SymbolData: LineH (top to bottom) punches, Side (left to right) kicks
/// and LineV (right to left) blocks. A stroke that matches nothing does nothing. Every move passes
/// InGameManager.AllowAttack first and reports to TutorialDone once it is queued.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance = null;

    public PointCloudGestureSample gestureSample;
    /// <summary>
    /// Shown while the rage bar is full; the next sign drawn is then the rage attack.
    /// </summary>
    public GameObject specialSign;

    /// <summary>
    /// Strokes shorter than this (in pixels) are taps and are ignored. A swipe scoring at least perfectScore is
    /// perfect.
    /// </summary>
    public float minStrokeLength = 40.0f;
    public int perfectScore = 95;

    bool _specialSignOn;
    bool _drawing;
    List<Vector2> _stroke = new List<Vector2>();

    //--------------------------------------------------------------
    void Awake()
    {
        instance = this;
        if (specialSign != null)
        {
            specialSign.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    //--------------------------------------------------------------
    public void TurnOnSpecialSign()
    {
        _specialSignOn = true;
        if (specialSign != null)
        {
            specialSign.SetActive(true);
        }
    }

    public void TurnOffSpecialSign()
    {
        _specialSignOn = false;
        if (specialSign != null)
        {
            specialSign.SetActive(false);
        }
    }

    //--------------------------------------------------------------
    void Update()
    {
        // A stroke counts only if the fight accepted input when it began and still does when it ends.
        if (Input.GetMouseButtonDown(0))
        {
            _stroke.Clear();
            _drawing = AcceptsInput();
        }
        if (!_drawing)
        {
            return;
        }

        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            if (_stroke.Count == 0 || Vector2.Distance(_stroke[_stroke.Count - 1], position) >= 1.0f)
            {
                _stroke.Add(position);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            _drawing = false;
            if (AcceptsInput())
            {
                HandleStroke(new List<Vector2>(_stroke));
            }
            _stroke.Clear();
        }
    }

    /// <summary>
    /// Input is taken only during the fight and while no window or popup covers it. The tutorial's freeze
    /// (timeScale 0) still takes input, since it waits for the block.
    /// </summary>
    bool AcceptsInput()
    {
        return InGameManager.instance != null && InGameManager.instance.GameStatus == GameStatusEnum.InProgress && !CanvasController.uiOpen;
    }

    //--------------------------------------------------------------
    void HandleStroke(List<Vector2> aStroke)
    {
        float length = 0.0f;
        for (int i = 1; i < aStroke.Count; i++)
        {
            length += Vector2.Distance(aStroke[i - 1], aStroke[i]);
        }
        if (aStroke.Count < 2 || length < minStrokeLength)
        {
            return;
        }

        //----- The hero's signs
        if (gestureSample != null && gestureSample.HandleStroke(aStroke, _specialSignOn))
        {
            return;
        }

        //----- Swipes
        Symbol.SymbolType symbol;
        int score;
        if (!GetSwipe(aStroke, out symbol, out score) || !InGameManager.instance.AllowAttack(symbol))
        {
            return;
        }
        bool perfect = score >= perfectScore;
        bool queued = false;
        if (symbol == Symbol.SymbolType.LineH)
        {
            queued = InGameManager.instance.AddAttackToTimeline(NetworkType.LOCAL, (int)AnimationEventEnum.Attack0, perfect);
        }
        else if (symbol == Symbol.SymbolType.Side)
        {
            queued = InGameManager.instance.AddAttackToTimeline(NetworkType.LOCAL, (int)AnimationEventEnum.Attack1, perfect);
        }
        else if (symbol == Symbol.SymbolType.LineV)
        {
            queued = InGameManager.instance.AddBlockToTimeline(NetworkType.LOCAL);
        }
        if (queued)
        {
            InGameManager.instance.TutorialDone(symbol);
        }
    }

    /// <summary>
    /// Matches the stroke against SymbolData as MainActivity does (top-left origin, simplified nodes). SymbolData
    /// scores a stroke drawn backwards like one drawn forwards, so a mostly horizontal Side or LineV is told apart
    /// by the way it runs: left to right is Side, right to left LineV.
    /// </summary>
    bool GetSwipe(List<Vector2> aStroke, out Symbol.SymbolType aSymbol, out int aScore)
    {
        aSymbol = Symbol.SymbolType.Z;
        aScore = 0;
        SymbolData data = SymbolData.GetSymbolData();
        if (data == null)
        {
            return false;
        }

        List<Node> nodes = new List<Node>();
        for (int i = 0; i < aStroke.Count; i++)
        {
            Node node = new Node();
            node.Position = new Vector2(aStroke[i].x, Screen.height - aStroke[i].y);
            nodes.Add(node);
        }
        NodeSimplifyer.SimplifyNodeSystem(nodes);
        if (nodes.Count == 0 || string.IsNullOrEmpty(data.GetMostLikelySymbol(nodes, out aScore, out aSymbol)))
        {
            return false;
        }

        Vector2 delta = aStroke[aStroke.Count - 1] - aStroke[0];
        if (aSymbol == Symbol.SymbolType.Side && delta.x < 0.0f && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            aSymbol = Symbol.SymbolType.LineV;
        }
        return true;
    }
}
