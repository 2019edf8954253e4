/*
 * An inspector-editable audio catalogue on a component: each entry ties a named sound to a base
 * audio name string and one of three buses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework.Core.Manifest
{
    [System.Serializable]
    public class GameAudio : MonoBehaviour
    {

        public enum Name
        {
            Bleeps,
            Bloops,
            Dings
            
        }
        
        public enum Bus
        {
            SFX,
            BGM,
            VO
        }

        [System.Serializable]
        public class AudioDefaults
        {
            public Name audioType;
            public string baseAudioName;
            public Bus audioBus;
        }

        /// <summary>
        /// All four lists share one entry type, and an entry's audioBus is set on its own, apart
        /// from the list that holds it.
        /// </summary>
        public List<AudioDefaults> defaults = new List<AudioDefaults>();
        public List<AudioDefaults> vo = new List<AudioDefaults>();
        public List<AudioDefaults> bgm = new List<AudioDefaults>();
        public List<AudioDefaults> sfx = new List<AudioDefaults>();

    }
}
