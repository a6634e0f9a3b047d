/*
 * Turns mouse drags into a stroke of screen-space nodes, with y counted from the top. On release
 * it copies the stroke for fading, simplifies it, and asks the shared SymbolData for a text report
 * of every symbol's score and for the best match. That match is checked against a target symbol
 * chosen in Start. Keys clear the stroke, rescore it, save it as a new symbol, or load one of the
 * first eight stored symbols in its place. When playedEffectsGoFromEvent is set during play, OnGUI
 * lays the effect prefab along the copied stroke in world space. Update empties that copy about
 * two seconds after release.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FenleLio.UI;
public class MainActivity : MonoBehaviour
{
    /// <summary>
    /// Stroke currently drawn or loaded; drawing, scoring, saving and loading all share it.
    /// </summary>
    List<Node> CurrentShape = new List<Node>();
    /// <summary>
    /// A release whose best match has this name and scores over 50 calls DoNextShape.
    /// </summary>
    private Symbol _targetSymbol;
    /// <summary>
    /// Index into SymbolData.Symbols used as the target instead of a random pick; -1 means random.
    /// </summary>
    public int ForceShapeIndex = -1;

    /// <summary>
    /// When false, the stroke is cleared right after it is scored, so S would have nothing to save.
    /// </summary>
    bool isSaveingMode = true;
    public GameObject effect;
    public InputManager MD;
    public bool TriggeredShape = false;
    float _timer = -1;
    float timer = 0;
    int MostLikeSymbolProcentage = 0;
    string ResultOutput = string.Empty;
    string MostLikelySymbol = string.Empty;
    public void Start()
    {
        // A forced index must exist in Symbols; the random branch needs at least one symbol, since
        // Range's upper bound is exclusive.
        if (ForceShapeIndex != -1)
        {
            _targetSymbol = SymbolData.GetSymbolData().Symbols[ForceShapeIndex];
            return;
        }
        _targetSymbol = SymbolData.GetSymbolData().Symbols[UnityEngine.Random.Range(0, SymbolData.GetSymbolData().Symbols.Count)];
    }
    List<Texture2D> _loadedTextures = new List<Texture2D>();
    public void DoNextShape()
    {

    }
    public void Update()
    {
        HandleKeybordInput();
        HandleMouseDrawing();
        if (FadeOutShape.Count > 0)
        {
            // The timer starts at 1 on release and drops at half speed, so the copy is cleared
            // after about two seconds, which also stops OnGUI from building effects.
            _fadeOutTimer -= Time.deltaTime * 0.5f;
            if (_fadeOutTimer < 0)
            {
                FadeOutShape.Clear();
            }

        }
    }
    float _fadeOutTimer = 0f;
    void HandleMouseDrawing()
    {
        // No stroke input while a UI panel is open.
        if (CanvasController.uiOpen)
        {
            return;
        }


        if (Input.GetMouseButtonDown(0))
        {
            CurrentShape.Clear();
        }

        if (Input.GetMouseButton(0))
        {
            bool draw = true;
            if (CurrentShape.Count > 0)
            {
                // A point within 1 pixel of an existing node is skipped, so holding the mouse
                // still does not stack duplicate nodes.
                if (CheckIfCloseNodeExist(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
                {
                    draw = false;
                }


            }
            if (draw)
            {
                timer += Time.deltaTime;
                Node node = new Node();
                // Unity's mouse y counts up from the bottom; flipping it gives top-left
                // coordinates, which OnGUI flips back before converting to world space.
                node.Position = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                CurrentShape.Add(node);
                timer = 0;
            }
        }



        if (Input.GetMouseButtonUp(0))
        {
            // Lets OnGUI build one new effect trail for this release.
            playedEffects = false;
            FadeOutShape.Clear();
            // The trail uses the stroke as drawn, captured before SimplifyNodeSystem runs on
            // CurrentShape.
            for (int j = 0; j < CurrentShape.Count; j++)
            {
                FadeOutShape.Add(CurrentShape[j]);
            }
            _fadeOutTimer = 1;
            NodeSimplifyer.SimplifyNodeSystem(CurrentShape);
            // Both matchers score the simplified stroke; output is the per-symbol report, and the
            // best name comes back empty with score 0 when no symbol qualifies.
            string output = SymbolData.GetSymbolData().CheckIfSymbolExist(CurrentShape);
            Symbol.SymbolType aSymbol;
            MostLikelySymbol = SymbolData.GetSymbolData().GetMostLikelySymbol(CurrentShape, out MostLikeSymbolProcentage, out aSymbol);
            if (MostLikelySymbol == _targetSymbol.ShapeName && MostLikeSymbolProcentage > 50)
            {
                DoNextShape();
            }

            ResultOutput = output;
            Debug.Log(ResultOutput + "Most likely: " + MostLikelySymbol + " " + MostLikeSymbolProcentage + "%");
            if (!isSaveingMode)
            {
                CurrentShape.Clear();
            }
        }
    }
    void HandleKeybordInput()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            CurrentShape.Clear();
        }

        // C rescores the current stroke and stores the report without logging it.
        if (Input.GetKeyUp(KeyCode.C))
        {
            ResultOutput = SymbolData.GetSymbolData().CheckIfSymbolExist(CurrentShape);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            // S stores new Node objects built from the stroke under a fixed placeholder name, in
            // the in-memory list that every GetSymbolData caller shares.
            Symbol newSymbol = new Symbol();
            newSymbol.ShapeName = "New Symbol";
            for (int i = 0; i < CurrentShape.Count; i++)
            {
                newSymbol.NodeList.Add(new Node(CurrentShape[i]));
            }

            SymbolData.GetSymbolData().Symbols.Add(newSymbol);
            CurrentShape.Clear();
            Debug.Log("Saved symbol");
        }
        // Keys 1 to 8 load symbols 0 to 7; each index must exist in Symbols.
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            LoadSymbol(0);
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            LoadSymbol(1);
        }
        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            LoadSymbol(2);
        }
        if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            LoadSymbol(3);
        }
        if (Input.GetKeyUp(KeyCode.Alpha5))
        {
            LoadSymbol(4);
        }
        if (Input.GetKeyUp(KeyCode.Alpha6))
        {
            LoadSymbol(5);
        }
        if (Input.GetKeyUp(KeyCode.Alpha7))
        {
            LoadSymbol(6);
        }
        if (Input.GetKeyUp(KeyCode.Alpha8))
        {
            LoadSymbol(7);
        }

    }
    void LoadSymbol(int index)
    {
        // Replaces the stroke with new Node objects built from the stored symbol's nodes.
        CurrentShape.Clear();
        for (int i = 0; i < SymbolData.GetSymbolData().Symbols[index].NodeList.Count; i++)
        {
            CurrentShape.Add(new Node(SymbolData.GetSymbolData().Symbols[index].NodeList[i]));
        }
    }
    #region helpers
    /// <summary>
    /// Linear scan over every node, run each frame while the button is held; the threshold is 1
    /// pixel.
    /// </summary>
    bool CheckIfCloseNodeExist(Vector2 aPos)
    {
        for (int i = 0; i < CurrentShape.Count; i++)
        {
            float dist = Vector2.Distance(aPos, CurrentShape[i].Position);
            if (dist < 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a cached texture whose name equals aFilePath, otherwise loads it from Resources and
    /// adds it to the cache.
    /// </summary>
    Texture2D GetTexture(string aFilePath)
    {
        for (int i = 0; i < _loadedTextures.Count; i++)
        {
            if (_loadedTextures[i].name == aFilePath)
            {
                return _loadedTextures[i];
            }
        }
        Texture2D tex = Resources.Load(aFilePath) as Texture2D;
        _loadedTextures.Add(tex);
        Debug.Log("Added Texture:" + _loadedTextures[_loadedTextures.Count - 1].name);
        return _loadedTextures[_loadedTextures.Count - 1];
    }
    #endregion
    /// <summary>
    /// Copy of the last released stroke; OnGUI builds the effect trail from it while it is
    /// non-empty.
    /// </summary>
    List<Node> FadeOutShape = new List<Node>();
    /// <summary>
    /// Set on the first outer-loop pass, so only one trail is built per release.
    /// </summary>
    bool playedEffects = false;
    /// <summary>
    /// Request flag set from outside this class; OnGUI consumes it on its next call.
    /// </summary>
    public bool playedEffectsGoFromEvent = false;
    public GameObject _effectParent;
    void OnGUI()
    {
        if (InGameManager.instance.GameStatus != GameStatusEnum.InProgress) return;
        if (FadeOutShape.Count > 0)
        {
            if (playedEffectsGoFromEvent)
            {
                playedEffectsGoFromEvent = false;

                // Needs at least two nodes; only the first pass does work, because playedEffects
                // is then true.
                for (int i = 0; i < FadeOutShape.Count - 1; i++)
                {
                    if (!playedEffects)
                    {
                        if (_effectParent != null)
                        {
                            // The previous trail is destroyed so that only one exists at a time.
                            Destroy(_effectParent);
                        }

                        _effectParent = new GameObject("EffectParent");
                        _effectParent.transform.parent = transform;
                        List<Vector2> linePoints = new List<Vector2>();
                        int c = 1;
                        Vector2 previousPos = FadeOutShape[0].Position;
                        // Walks from the first node toward each later node except the last, in
                        // 5-pixel steps, recording each point until it is within 10 pixels; a and
                        // b cap both loops at 1000. Nodes (0,0), (23,0), (100,0) record x = 0, 5,
                        // 10 and stop at 15, since only node 1 is a target.
                        for (int a = 0; c < FadeOutShape.Count - 1 && a < 1000; c++, a++)
                        {
                            for (int b = 0; Vector2.Distance(previousPos, FadeOutShape[c].Position) > 10 && b < 1000; b++)
                            {
                                linePoints.Add(previousPos);
                                previousPos += (FadeOutShape[c].Position - previousPos).normalized * 5;
                            }
                        }
                        // Scanning backward removes the earlier point of any pair closer than 45
                        // pixels. Points at x = 0, 5, …, 100 thin to 10, 55 and 100.
                        for (int j = linePoints.Count - 1; j > 0; j--)
                        {
                            if (Vector2.Distance(linePoints[j], linePoints[j - 1]) < 45)
                            {
                                linePoints.RemoveAt(j - 1);
                            }
                        }
                        for (int k = 0; k < linePoints.Count; k++)
                        {
                            Vector2 pos = linePoints[k];
                            // Flips y back to Unity screen coordinates; z = 50 places each effect
                            // 50 units in front of the main camera.
                            pos.y = Screen.height - pos.y;
                            Vector3 pos2D = new Vector3(pos.x, pos.y, 50);
                            Vector3 wp = Camera.main.ScreenToWorldPoint(pos2D);
                            GameObject go = Instantiate(effect, wp, Quaternion.identity);
                            // Parenting every effect under _effectParent lets the next trail
                            // remove them all with one Destroy.
                            go.transform.parent = _effectParent.transform;
                        }
                        linePoints.Clear();
                    }

                    playedEffects = true;
                }
            }
        }
    }
}
