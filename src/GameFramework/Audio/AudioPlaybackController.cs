/*
 * Plays, stops, fades and sets the volume of Master Audio sound groups and buses through a lazily
 * created singleton that persists across scene loads. Calls that take a GameAudio.Name turn it
 * into a group name by searching the GameAudio asset loaded in Awake. PlaySFX and the enum
 * StopSound overloads search its sfx list, and the other enum calls search its defaults list.
 * Calls that take a string pass the group name straight to Master Audio.
 */
using UnityEngine;
using System;
using System.Linq;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Audio;
using DarkTonic.MasterAudio;


namespace GameFramework.Audio
{
	public class AudioPlaybackController : MonoBehaviour 
	{
		private static AudioPlaybackController instance;

		private GameAudio defaultAudio;

		public static AudioPlaybackController Instance 
		{
			get 
			{
				// AddComponent runs Awake at once, and Awake assigns instance, so the field
				// returned next already holds the new component.
				if(instance == null)
				{
					GameObject go = new GameObject ();
					go.name = "AudioPlaybackController";
					go.AddComponent<AudioPlaybackController> ();
					return instance;
				}

				return instance;
			}
		}


		private void Awake ()
		{
			// Assigned before the asset loads so Instance has a value to return as soon as
			// AddComponent finishes.
			instance = this;
			DontDestroyOnLoad (this.gameObject);
			CreatePersistentAudioDSGs ();
			GetDefaultAudioController ();
		}


		private void CreatePersistentAudioDSGs ()
		{
		}


		// Create default audio group list from "addressable" audio controller - this is a master list of audio that can be played from any scene
		private void GetDefaultAudioController ()
		{
			// Both lookup methods read this asset's lists, so every enum-based call depends on the
			// asset existing at this Resources path.
			defaultAudio = Resources.Load ("audio/AudioGroups", typeof(GameAudio)) as GameAudio;
		}


		// Generic Character Playback
		public void PlayCharacterAudio (GameAudio.Name audioType, Character.Name charName)
		{
			string audioName = ReturnBaseAudioGroupName (audioType);

			// The group name is the base name followed by the lowercased character name, so a base
			// of "voice_" with a character named "Hero" plays "voice_hero".
			string source = charName.ToString ().ToLower ();

			MasterAudio.PlaySound (audioName + source);
		}


		public void ClearAudioPlaybackController ()
		{
			// Once the object is destroyed, Unity's overloaded == treats instance as null, so the
			// next Instance access builds a new controller.
			Destroy (this.gameObject);
		}


		public void StopSound (GameAudio.Name audioType)
		{
			string groupName = ReturnSFXGroupName (audioType);

			MasterAudio.StopAllOfSound (groupName);
		}


		public void StopSound (string groupName, float t)
		{
			MasterAudio.FadeOutAllOfSound (groupName, t);
		}

		public void StopSound(string groupName)
		{
			MasterAudio.StopAllOfSound(groupName);
		}

		public void StopSound (GameAudio.Name audioType, float fadeTime)
		{
			string groupName = ReturnSFXGroupName (audioType);

			MasterAudio.FadeOutAllOfSound (groupName, fadeTime);
		}


		public void StopAllSound ()
		{
			MasterAudio.StopEverything ();
		}

		public void PlaySFX (GameAudio.Name audioType)
		{
			string groupName = ReturnSFXGroupName (audioType);

			MasterAudio.PlaySound (groupName);
		}

		public void Play (string groupName)
		{
			MasterAudio.PlaySound (groupName);
		}


		public void Play (GameAudio.Name audioType)
		{
			string audioName = ReturnBaseAudioGroupName (audioType);

			MasterAudio.PlaySound (audioName);
		}

		public void FadeIn (string groupName, float t)
		{
			// Volume is zeroed before playing so the sound starts silent and then fades up to full
			// volume over t seconds.
			MasterAudio.SetGroupVolume (groupName, 0f);
			MasterAudio.PlaySound (groupName);
			MasterAudio.FadeSoundGroupToVolume (groupName, 1f, t);
		}


		public void Stop (GameAudio.Name audioType)
		{
			string audioName = ReturnBaseAudioGroupName (audioType);

			MasterAudio.StopAllOfSound (audioName);
		}


		public void FadeOut (GameAudio.Name audioType, float time)
		{
			string audioName = ReturnBaseAudioGroupName (audioType);
			MasterAudio.FadeOutAllOfSound (audioName, time);
		}

		public void FadeOut (string groupName, float time)
		{
			MasterAudio.FadeOutAllOfSound (groupName, time);
		}


		public void SetVolume (string groupName, float volume, float time)
		{
			MasterAudio.FadeSoundGroupToVolume (groupName, volume, time);
		}

		public void SetVolume (GameAudio.Name audioType, float volume)
		{
			string groupName = ReturnBaseAudioGroupName (audioType);

			MasterAudio.SetGroupVolume (groupName, volume);
		}

		public void SetBusVolume (GameAudio.Bus bus, float v)
		{
			// The enum member's name is used as the bus name, so Bus members must match the bus
			// names in Master Audio.
			MasterAudio.SetBusVolumeByName (bus.ToString (), v);
		}

		public void StopBus (GameAudio.Bus bus)
		{
			MasterAudio.StopBus (bus.ToString ());
		}

		/// <summary>
		/// The first sfx entry with a matching type wins; if none matches, an empty string is
		/// returned and passed on.
		/// </summary>
		private string ReturnSFXGroupName (GameAudio.Name audioType)
		{
			string groupName = string.Empty;

			foreach (GameAudio.AudioDefaults d in defaultAudio.sfx)
			{
				if (d.audioType == audioType)
				{
					groupName = d.baseAudioName;
					break;
				}
			}

			return groupName;
		}


		/// <summary>
		/// Same first-match search as ReturnSFXGroupName but over the defaults list, returning an
		/// empty string when nothing matches.
		/// </summary>
		private string ReturnBaseAudioGroupName (GameAudio.Name audioType)
		{
			string groupName = string.Empty;

			foreach (GameAudio.AudioDefaults d in defaultAudio.defaults)
			{
				if (d.audioType == audioType)
				{
					groupName = d.baseAudioName;
					break;
				}
			}

			return groupName;
		}

	}
}
