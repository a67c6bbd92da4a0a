// Stand-in for Unity's MonoBehaviour (engine not on this machine). Lifecycle calls come from Engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool lcAwoken;
        internal bool lcStarted;
        internal bool lcOn;
        internal readonly List<Coroutine> lcCoroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                Engine.Stop(routine);
        }

        public static void print(object message) => Debug.Log(message);
    }
}
