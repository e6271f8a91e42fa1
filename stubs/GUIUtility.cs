// Stand-in for UnityEngine's GUIUtility (clipboard and focus as data).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIUtility
    {
        static readonly Dictionary<string, int> fieldIds = new Dictionary<string, int>();
        static readonly Dictionary<int, object> states = new Dictionary<int, object>();

        // Kept in memory; there is no system clipboard here.
        public static string systemCopyBuffer { get; set; } = "";
        /// <summary>
        /// This is only a stored number; FocusField hands out ids per field name, not the per-frame
        /// control ids that Unity uses.
        /// </summary>
        public static int keyboardControl { get; set; }

        public static object GetStateObject(Type t, int controlID)
        {
            object o;
            if (!states.TryGetValue(controlID, out o) || o.GetType() != t)
            {
                o = Activator.CreateInstance(t);
                states[controlID] = o;
            }
            return o;
        }

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }

        // The focused named text field takes keyboard control; its TextEditor holds its text.
        internal static void FocusField(string name, string text)
        {
            int id;
            if (!fieldIds.TryGetValue(name, out id))
            {
                id = fieldIds.Count + 1;
                fieldIds[name] = id;
            }
            keyboardControl = id;
            TextEditor editor = (TextEditor)GetStateObject(typeof(TextEditor), id);
            if (editor.text != text)
            {
                editor.text = text;
                editor.cursorIndex = editor.selectIndex = text.Length;
            }
        }
    }
}
