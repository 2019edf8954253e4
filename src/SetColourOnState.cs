/*
 * Recolours this object through the UseColourProfile component on the same GameObject whenever the
 * app state changes. It searches stateColours for the first entry whose state matches the new
 * state and applies that entry's colour. States that have no entry leave the colour unchanged.
 */
using System.Collections.Generic;
using Bellarel.StorySign.Core.Manifest;
using GameFramework.Core.Manifest;
using GameFramework.UI.ColourProfiles;
using UnityEngine;
using UnityEngine.UI;

public sealed class SetColourOnState : MonoBehaviour
{
    UseColourProfile useColourProfile;

    [System.Serializable]
    public class StateColours
    {
        public Manifest.AppState state;
        public Colours.Name colour;
    }

    /// <summary>
    /// When two entries share a state, the loop breaks at the first match, so the later entry never
    /// applies.
    /// </summary>
    public List<StateColours> stateColours = new List<StateColours>();

    void Awake()
    {
        useColourProfile = GetComponent<UseColourProfile>();
    }

    /// <summary>
    /// Subscribing only while enabled means a disabled object misses state changes and keeps its
    /// last colour when it is re-enabled.
    /// </summary>
    void OnEnable()
    {
        GameController.NewGameState += NewStateSet;
    }

    void OnDisable()
    {
        GameController.NewGameState -= NewStateSet;
    }

    void NewStateSet(Manifest.AppState newState)
    {
        for(int i = 0; i < stateColours.Count; i++)
        {
            if (stateColours[i].state.Equals(newState))
            {
                useColourProfile.SetColour(stateColours[i].colour);
                break;
            }
        }
    }
}
