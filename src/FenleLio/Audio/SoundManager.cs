using System.Collections;
using System.Collections.Generic;
using FenleLio.Data;
using FenleLio.Loading;
using FenleLio.Singletons;
using UnityEngine;

namespace FenleLio.Audio {
	/// <summary>
	/// Plays sounds by id; each id gets a blank clip of that name (there are no sound files). Single
	/// and looping sounds, one music and one ambience channel with volume fades, and the two mute
	/// flags, kept in PlayerPrefs across starts.
	/// </summary>
	public class SoundManager : SingletonCreate<SoundManager> {
		static PersistentData<bool> musicMuted = new PersistentData<bool>("SoundManager:MusicMuted", false);
		static PersistentData<bool> soundMuted = new PersistentData<bool>("SoundManager:SoundMuted", false);

		Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		Dictionary<AudioSource, Coroutine> fades = new Dictionary<AudioSource, Coroutine>();
		List<AudioSource> sounds = new List<AudioSource>();
		AudioSource music;
		AudioSource ambience;

		public static bool MusicMuted {
			get { return musicMuted.value; }
			set { musicMuted.value = value; Instance.Initialize(); }
		}

		public static bool SoundMuted {
			get { return soundMuted.value; }
			set { soundMuted.value = value; Instance.Initialize(); }
		}

		public override void Awake() {
			base.Awake();
			music = NewSource("Music", true);
			ambience = NewSource("Ambience", true);
		}

		/// <summary>
		/// Applies the stored mute flags to every channel.
		/// </summary>
		public void Initialize() {
			music.mute = ambience.mute = MusicMuted;
			foreach(AudioSource s in sounds) {
				s.mute = SoundMuted;
			}
		}

		// Looping sounds and the ambience belong to the scene they started in; music carries on.
		public void OnLoadedScene(SceneName sceneName) {
			foreach(AudioSource s in sounds) {
				if(s.loop) s.Stop();
			}
			ambience.Stop();
		}

		public static AudioSource PlaySingleFire(string id, float volume = 1f) {
			return Instance.Play(id, volume, false, SoundMuted);
		}

		// Plays even when sounds are muted (the settings toggle's own click).
		public static AudioSource ForcePlaySingleFire(string id) {
			return Instance.Play(id, 1f, false, false);
		}

		public static AudioSource PlayLooping(string id) {
			return Instance.Play(id, 1f, true, SoundMuted);
		}

		public static void StopSound(string id) {
			foreach(AudioSource s in Instance.sounds) {
				if(s.clip.name == id) s.Stop();
			}
		}

		public static void PlayMusic(string id, float fadeTime = 0.5f) {
			Instance.PlayChannel(Instance.music, id, fadeTime);
		}

		public static void StopMusic(float fadeTime) {
			Instance.FadeChannel(Instance.music, 0f, fadeTime);
		}

		public static void PlayAmbience(string id, float fadeTime) {
			Instance.PlayChannel(Instance.ambience, id, fadeTime);
		}

		public static void StopAmbience(float fadeTime) {
			Instance.FadeChannel(Instance.ambience, 0f, fadeTime);
		}

		void Update() {
			// Finished sounds give up their objects.
			for(int i = sounds.Count - 1; i >= 0; i--) {
				if(!sounds[i].isPlaying) {
					Destroy(sounds[i].gameObject);
					sounds.RemoveAt(i);
				}
			}
		}

		AudioSource Play(string id, float volume, bool loop, bool muted) {
			AudioSource source = NewSource(id, loop);
			source.clip = Clip(id);
			source.volume = volume;
			source.mute = muted;
			source.Play();
			sounds.Add(source);
			return source;
		}

		// A channel already playing this id keeps playing; otherwise the new clip fades in from silence.
		void PlayChannel(AudioSource channel, string id, float fadeTime) {
			if(channel.isPlaying && channel.clip.name == id) return;
			channel.clip = Clip(id);
			channel.volume = 0f;
			channel.Play();
			FadeChannel(channel, 1f, fadeTime);
		}

		void FadeChannel(AudioSource channel, float target, float fadeTime) {
			Coroutine running;
			if(fades.TryGetValue(channel, out running) && running != null) {
				StopCoroutine(running);
			}
			fades[channel] = StartCoroutine(Fade(channel, target, fadeTime));
		}

		IEnumerator Fade(AudioSource channel, float target, float fadeTime) {
			float start = channel.volume;
			for(float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime) {
				channel.volume = Mathf.Lerp(start, target, t / fadeTime);
				yield return null;
			}
			channel.volume = target;
			if(target <= 0f) {
				channel.Stop();
			}
		}

		AudioClip Clip(string id) {
			AudioClip clip;
			if(!clips.TryGetValue(id, out clip)) {
				clip = AudioClip.Create(id, 44100, 2, 44100, false);
				clips[id] = clip;
			}
			return clip;
		}

		AudioSource NewSource(string name, bool loop) {
			var go = new GameObject(name);
			go.transform.SetParent(transform, false);
			AudioSource source = go.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = loop;
			return source;
		}
	}
}
