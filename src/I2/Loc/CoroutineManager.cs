/*
 * Lazily creates one hidden, persistent host object that carries a CoroutineManager, and defines a
 * serializable callback that forwards an event to a named method on a chosen behaviour, but only
 * while the game is playing.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager mInstance;

        public static CoroutineManager pInstance
        {
            get
            {
                // Unity's overloaded equality treats a destroyed component as null, so the host is
                // rebuilt if it was destroyed.
                if (mInstance == null)
                {
                    var gameObject = new GameObject("GoogleTranslation");
                    gameObject.hideFlags |= HideFlags.HideAndDontSave;
                    mInstance = gameObject.AddComponent<CoroutineManager>();
                }

                return mInstance;
            }
        }
    }

    [Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;

        public void Execute(UnityEngine.Object Sender = null)
        {
            if (Target && Application.isPlaying)
                Target.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
        }
    }
}
