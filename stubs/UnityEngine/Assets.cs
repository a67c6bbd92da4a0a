// Stand-in for Unity's asset classes (Sprite, Texture, Texture2D, Font, TextAsset, AudioClip, ScriptableObject) and the
// AudioSource/Animator components (engine not on this machine). Assets hold no pixels or sound here.
using System;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the file's bytes; reads the size from a PNG header.
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return false;
            data = bytes;
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return data;
        }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type);
            so.name = "";
            SendMessage(so, "Awake");
            SendMessage(so, "OnEnable");
            return so;
        }

        // Calls the asset's own Awake/OnEnable, public or not, as the engine does.
        internal static void SendMessage(ScriptableObject so, string method)
        {
            for (Type t = so.GetType(); t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(so, null);
                    return;
                }
            }
        }
    }

    public class AudioSource : Behaviour
    {
        // No audio device here: the clip is logged.
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("AudioSource.PlayOneShot " + (clip != null ? clip.name : "null"));
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }
    }
}
