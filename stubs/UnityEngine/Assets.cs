// Stand-in for Unity's asset classes (Sprite, Texture, Texture2D, Font, TextAsset, AudioClip, ScriptableObject) and the
// AudioSource/Animator components (engine not on this machine). Assets hold no pixels or sound here.

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Holds no pixels: reads the size from a PNG header.
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return false;
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            return true;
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
        public string text { get; internal set; } = "";
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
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
