/*
 * Plays sounds through short-lived GameObjects positioned at the main camera. Init creates the
 * background source with no clip, so it is never scheduled for destruction, then assigns
 * audio_bgm, loops it and starts it. PlayShot and both PlayClipAtPoint overloads create a fresh
 * object with its own AudioSource on every call and return that source, so callers can change or
 * stop the sound. Objects given a clip are destroyed after the clip's length scaled by
 * Time.timeScale.
 */
using System;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_Audio : MgrBase
    {
        public class AudioTrack
        {
            public void PlayAudio()
            {
            }
        }

        #region 字段 + 属性

        public AudioTrack track_bgm;

        //字段
        public AudioClip audio_bgm;
        public AudioClip audio_btnClick;
        public AudioClip audio_speedUp;
        public AudioClip audio_flipCard;
        public AudioClip audio_fruitClip;
        public AudioClip audio_draw;
        public AudioClip audio_result;
        public AudioClip audio_cash;
        public AudioClip audio_padMatch;
        public AudioClip audio_FreeFruit;
        public AudioClip audio_gameResult;

        //属性
        public AudioSource voice_bgm { get; set; }

        #endregion

        #region 消息函数 + 方法

        public override void Init()
        {
            // Passing a null clip skips the timed Destroy, so the background source lasts for the
            // whole session.
            voice_bgm = PlayClipAtPoint(null, Camera.main.transform.position);
            voice_bgm.loop = true;
            voice_bgm.clip = audio_bgm;
            voice_bgm.Play();
        }

        public AudioSource PlayShot(AudioClip clip, float pitch = 1,float volume=1)
        {
            var audio = PlayClipAtPoint(clip, Camera.main.transform.position);
            // Volume and pitch are set after Play has already started, and apply to the sound that
            // is playing.
            audio.volume = volume;
            audio.pitch = pitch;
            return audio;
        }
        
        public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            return PlayClipAtPoint(clip,position, 1);
        }
        
        //添加音量控制的PlayAtPoint
        public static AudioSource PlayClipAtPoint(AudioClip clip, Vector3 position,[DefaultValue("1.0F")] float volume) {
            var go=new GameObject("One shot audio");
            go.transform.position = position;
            var  audioSource = (AudioSource) go.AddComponent(typeof (AudioSource));
            audioSource.clip = clip;
            // spatialBlend 1 makes the source fully 3D, so its loudness depends on distance to the
            // audio listener.
            audioSource.spatialBlend = 1;
            audioSource.volume = volume;
            audioSource.Play();
            if (clip!=null)
                UnityEngine.Object.Destroy(go,clip.length*((Time.timeScale<0.01f)?0.01f:Time.timeScale));
            return audioSource;
        }

        #endregion
    }
}
