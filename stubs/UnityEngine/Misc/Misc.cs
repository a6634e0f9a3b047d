// Stand-in for UnityEngine misc: ICanvasRaycastFilter, RectOffset, GUI/GUILayout/GUILayoutOption (headless IMGUI).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left, m_Right, m_Top;
        public RectOffset() { }
        public int left { get { return m_Left; } set { m_Left = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
    }

    public sealed class GUILayoutOption
    {
    }

    /// <summary>Headless IMGUI: OnGUI runs when the host asks; a Button is pressed when the host queued a press of it, Labels are kept.</summary>
    public static class GUILayout
    {
        /// <summary>The queued press: the PressedIndex-th button (from 1) with the label Pressed in this OnGUI pass.</summary>
        public static string Pressed;
        public static int PressedIndex;
        public static readonly List<string> Labels = new List<string>();
        public static bool Button(string text, params GUILayoutOption[] options) { return text == Pressed && --PressedIndex == 0; }
        public static void Label(string text, params GUILayoutOption[] options) { Labels.Add(text); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }
}
