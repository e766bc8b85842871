using System;
using System.Collections;
using UnityEngine;

namespace GOLib.Tool
{
    // Runs coroutines for code that has no MonoBehaviour of its own (static code, plain classes, objects
    // that may be hidden). The host is a hidden object made on first use that lives through scene loads.
    public class CoroutineTool : MonoBehaviour
    {
        private static CoroutineTool host;

        private static CoroutineTool Host
        {
            get
            {
                if (host == null)
                {
                    GameObject go = new GameObject("CoroutineTool");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    host = go.AddComponent<CoroutineTool>();
                }
                return host;
            }
        }

        // onFinished runs once the routine has ended.
        public static void DoCoroutine(IEnumerator routine, Action onFinished = null)
        {
            if (onFinished == null)
            {
                Host.StartCoroutine(routine);
            }
            else
            {
                Host.StartCoroutine(RunThenCall(routine, onFinished));
            }
        }

        private static IEnumerator RunThenCall(IEnumerator routine, Action onFinished)
        {
            yield return Host.StartCoroutine(routine);
            onFinished();
        }
    }
}
