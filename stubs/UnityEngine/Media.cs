// Stand-in for the Unity engine's media: Sprite, Texture2D, Animation, Animator and AudioSource.
// They are blank placeholders that keep their state (what plays, since when, for how long) and
// draw or sound nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from PNG data; other data makes a 1x1 texture.
        internal static Texture2D FromBytes(byte[] data)
        {
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new Texture2D(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
            }
            return new Texture2D(1, 1);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    // Nothing is drawn, so no renderer ever becomes visible.
    public class Renderer : Component
    {
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        // Stand-in only: the clip ends with its object inactive, as a clip that keys the object's
        // active state does.
        public bool endsInactive;
    }

    public class Animation : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized]
        float endTime;

        // Stand-in only: the clip played last, so the start can show it.
        [NonSerialized]
        public string playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips.Add(clip);
        }

        public bool Play(string animation)
        {
            AnimationClip clip = clips.Find(c => c.name == animation);
            if (clip == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            playing = animation;
            endTime = Time.time + clip.length;
            if (clip.endsInactive)
            {
                Engine.After(clip.length, () =>
                {
                    if (this && playing == animation)
                    {
                        gameObject.SetActive(false);
                    }
                });
            }
            return true;
        }

        public bool isPlaying
        {
            get { return playing != null && Time.time < endTime; }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    // Setting a bool enters the state of that name, which plays for stateLength seconds.
    public class Animator : Behaviour
    {
        public float stateLength = 1f;
        [NonSerialized]
        string state;
        [NonSerialized]
        float stateStart;

        public void StopPlayback()
        {
        }

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                state = name;
                stateStart = Time.time;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = state == null ? 0f : (Time.time - stateStart) / stateLength };
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake;
        [NonSerialized]
        bool playing;
        [NonSerialized]
        float startTime;
        // Stand-in only: the clips PlayOneShot played, in order, so the start can show them.
        [NonSerialized]
        public List<AudioClip> oneShots = new List<AudioClip>();

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShots.Add(clip);
        }

        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled && (loop || clip == null || Time.time - startTime < clip.length); }
        }

        internal override void OnEnabledChanged()
        {
            if (enabled && playOnAwake)
            {
                Play();
            }
        }
    }
}
