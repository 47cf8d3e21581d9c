// Stand-in for UnityEngine (Unity engine): Behaviour, MonoBehaviour, Canvas, CanvasGroup, Animator, AudioSource and AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; EngineHost.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, c => c._root == routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
    }

    public sealed partial class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        /// <summary>
        /// This does nothing here, while Unity rebuilds the layout and geometry of all canvases
        /// right away.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Math.Clamp(value, 0f, 1f); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public partial class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        string _state = "";
        public void Play(string stateName) => Play(stateName, -1, 0);
        /// <summary>
        /// Only the state name is stored here and layer and normalizedTime are ignored, while Unity
        /// starts playing that state at the given layer and time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => _state = stateName;
        public void SetBool(string name, bool value)
        {
            var was = _bools.TryGetValue(name, out var old) && old;
            _bools[name] = value;
            if (was != value) Transition(name, value);
        }
    }

    public sealed partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed partial class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1;
        [SerializeField] bool m_Loop;
        bool _playing;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Math.Clamp(value, 0f, 1f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying => _playing && isActiveAndEnabled;
        /// <summary>
        /// isPlaying stays true here until Pause, even after a non-looping clip's length has
        /// passed, while in Unity it turns false when such a clip ends.
        /// </summary>
        public void Play() => _playing = clip;
        public void Pause() => _playing = false;
        public void UnPause() => _playing = clip;
        /// <summary>
        /// This plays nothing here, while Unity plays the clip once at the scaled volume alongside
        /// the current clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
