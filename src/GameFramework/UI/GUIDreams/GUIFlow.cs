/*
 * Runs named sequences of UI steps called flows. Each Flow holds an ordered list of FlowEvents,
 * and StartFlow walks that list in one coroutine, sending each event by its action to a UIElement,
 * a GameObject, a Canvas, MasterAudio, the app controller or a menu. PlayFlow starts a flow and
 * returns at once, while PlayFlowAndWait yields until the flow ends. Both find flows by index or
 * by name through GetFlow. The add and remove methods edit flowChart and its event lists, and the
 * waits inside a flow come from each UIElement's totalPlaybackTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.Menus;
using UnityEngine;

namespace GameFramework.UI.GUIDreams
{
    public class GUIFlow : MonoBehaviour
    {
        [Serializable]
        public enum Action
        {
            AnimateIn,
            AnimateOut,
            Highlight,
            Delay,
            PlaySound,
            InvokeMethod,
            StartNewFlow,
            GameObjectActiveState,
            MasterAudio,
            CanvasState,
            Preset,
            LoadGameScene,
            GoToPanel
        };
        
        /// <summary>
        /// Set to true by every method here that changes flowChart or one of its event lists.
        /// </summary>
        public bool listEdit = true;
        
        [Serializable]
        public class Flow
        {
            public string flowName;
            public bool show;
            /// <summary>
            /// When true, StartFlow waits out each animation and each nested flow before moving on.
            /// When false, events fire back to back and only Delay events pause the flow.
            /// </summary>
            public bool playFlowSequentailly;
            public List<FlowEvent> newEvent = new List<FlowEvent>();
        }

        [Serializable]
        public class FlowEvent
        {
            public Action newAction;
            public UIElement guielement;
            public float time;
            public GameObject receiver;
            public string methodToInvoke;
            public AudioSource audio;
            public string nameOfFlow;
            public bool goActiveState;
            public string groupName;
            public Canvas canvas;
            public bool canvasState;
            public int preset;

            public bool foldPresetGroups;
            public GameScene.Name sceneToLoad;
            public Transitions.Name transitionType;
            public GameMenu gameMenu;
            public MenuType.Panel panel;
        }
        
        [Serializable]
		public class AudioPlayer
		{
			public AudioSource audioIn;	
			public AudioSource audioOut;
		}
	
		public List<Flow> flowChart = new List<Flow>();
		public List<FlowEvent> eventsToAction = new List<FlowEvent>();
				
		public void RemoveFlowChart(int pos)
		{	
			listEdit = true;
			flowChart.RemoveAt(pos);	
		}

		public void AddNewFlowChart()
		{
			listEdit = true;
			Flow f = new Flow();
			flowChart.Add(f);
		}
		
		public void AddNewFlowChart(string flowName)
		{
			listEdit = true;
			Flow f = new Flow();
			f.flowName = flowName;
			flowChart.Add(f);
		}
		
		/// <summary>
		/// Adds only to the first flow, so flowChart must already hold at least one flow.
		/// </summary>
		public void AddNewFLowEvent()
		{
			listEdit = true;
			FlowEvent f = new FlowEvent();
			flowChart[0].newEvent.Add(f);
		}
		
		public void AddNewFLowEvent(int pos)
		{
			listEdit = true;
			FlowEvent f = new FlowEvent();	
			flowChart[0].newEvent.Insert(pos,f);	
	
		}
		public void AddNewFLowEvent(int chart, int eventPos)
		{
			listEdit = true;
			FlowEvent f = new FlowEvent();
            // Picks a default action from the flow's name, checking "Out" and "Hide" first.
            // "HideMenu" gives AnimateOut, "ShowPanel" gives AnimateIn, and a name holding both,
            // such as "InOut", gives AnimateOut. Any other name keeps AnimateIn, since that is the
            // enum's first member.
            if (flowChart[chart].flowName.Length > 0)
            {
                if (flowChart[chart].flowName.Contains("Out") || flowChart[chart].flowName.Contains("Hide"))
                {
                    f.newAction = Action.AnimateOut;
                }
                else if (flowChart[chart].flowName.Contains("In") || flowChart[chart].flowName.Contains("Show"))
                {
                    f.newAction = Action.AnimateIn;
                }
            }
			flowChart[chart].newEvent.Insert(eventPos,f);	
	
		}
		
		public void RemoveFlowEvent(int chart, int pos)
		{
			listEdit = true;
			flowChart[chart].newEvent.RemoveAt(pos);	
		}

		/// <summary>
		/// Returns the first flow whose name matches exactly. If none matches it returns a new
		/// empty Flow, which StartFlow plays as nothing.
		/// </summary>
		public Flow GetFlow(string flowName)
		{
			Flow returnFlow = new Flow();	
			foreach (Flow f in flowChart)
			{
				if (f.flowName == flowName)
				{
					returnFlow = f;
					break;
				}
			}
			return returnFlow;
		}

        public IEnumerator PlayFlowAndWait(string flowName)
        {
            Flow requestedFlow = GetFlow(flowName);

            // Yielding the started coroutine suspends this one until the flow has finished, and
            // then one more frame passes.
            yield return StartCoroutine(StartFlow(requestedFlow,true));

            yield return null;
        }
        
		public void PlayFlow(int flow)
		{
			Flow requestedFlow = flowChart[flow];
			StartCoroutine(StartFlow(requestedFlow, false));
		}
        
        public IEnumerator PlayFlowAndWait(int flow)
        {
	       Flow requestedFlow = flowChart[flow];
	       yield return StartCoroutine(StartFlow(requestedFlow, true));
           yield return null;
        }

		public void PlayFlow(string flowName)
		{
			Flow requestedFlow = GetFlow(flowName);
			StartCoroutine(StartFlow(requestedFlow, false));
		}

        public void PlayFlowFromEditor(int pos)
        {
            PlayFlow(pos);

        }

        /// <summary>
        /// In sequential mode each animation waits its own totalPlaybackTime inside the loop.
        /// Otherwise, when playAndWait is set, only the longest animation time is kept, and it is
        /// waited after the last event. For example, AnimateIn of 1 s, then Delay 0.5 s, then
        /// AnimateIn of 2 s waits 0.5 s inline and 2 s at the end, 2.5 s in total. Without
        /// playAndWait there is no wait at the end.
        /// </summary>
        public IEnumerator StartFlow(Flow requestedFlow, bool playAndWait)
		{
            float playAndWaitTime = 0;
            float playAndWaitdelays = 0;

            foreach (FlowEvent fEvent in requestedFlow.newEvent)
			{
				switch (fEvent.newAction)
				{
					case Action.AnimateIn:
						if (fEvent.guielement != null)
						{
							fEvent.guielement.AnimateIn();

							if (requestedFlow.playFlowSequentailly)
							{
								yield return new WaitForSeconds(fEvent.guielement.animationIn.totalPlaybackTime);
							}
							else if (playAndWait && fEvent.guielement.animationIn.totalPlaybackTime > playAndWaitTime)
							{
								playAndWaitTime = fEvent.guielement.animationIn.totalPlaybackTime;
							}
						}

						break;
					case Action.AnimateOut:
						if (fEvent.guielement != null)
						{
							fEvent.guielement.AnimateOut();
							
							if (requestedFlow.playFlowSequentailly)
							{
                                yield return new WaitForSeconds(fEvent.guielement.animationOut.totalPlaybackTime);
							}
							else if (playAndWait && fEvent.guielement.animationOut.totalPlaybackTime > playAndWaitTime)
							{
								playAndWaitTime = fEvent.guielement.animationOut.totalPlaybackTime;
							}
						
						}
                        
						break;
					case Action.Highlight:

						if (fEvent.guielement != null)
						{
							// Highlight runs as its own coroutine, so the flow waits for it only
							// through the time taken below.
							StartCoroutine(fEvent.guielement.Highlight());
							
							if (requestedFlow.playFlowSequentailly)
							{
								yield return new WaitForSeconds(fEvent.guielement.animatehighlight.totalPlaybackTime);
							}
							else if (playAndWait && fEvent.guielement.animatehighlight.totalPlaybackTime > playAndWaitTime)
							{
								playAndWaitTime = fEvent.guielement.animatehighlight.totalPlaybackTime;
							}
						}

						break;
					case Action.Delay:
                        
                        playAndWaitdelays += fEvent.time;
						// A Delay pauses the flow in every mode, sequential or not.
						yield return new WaitForSeconds(fEvent.time);
						break;
					
					case Action.PlaySound:

						
						
						break;
					case Action.InvokeMethod:
						if (fEvent.receiver != null)
						{
							// SendMessage calls the named method on every component of the
							// receiver.
							fEvent.receiver.SendMessage(fEvent.methodToInvoke);
						}
						break;
					case Action.StartNewFlow:
						// A nested flow is awaited only in sequential mode. Otherwise it runs
						// alongside this one, and its length is not counted in the wait at the
						// end.
						if (requestedFlow.playFlowSequentailly)
						{
							yield return StartCoroutine(PlayFlowAndWait(fEvent.nameOfFlow));
						}
						else
						{
							PlayFlow(fEvent.nameOfFlow);	
						}

						break;
					case Action.GameObjectActiveState:
						if (fEvent.receiver != null)
						{
							fEvent.receiver.SetActive(fEvent.goActiveState);
						}

						break;
					case Action.MasterAudio:
						if (fEvent.groupName != null)
						{
							MasterAudio.PlaySound(fEvent.groupName);
						}

						break;	
					case Action.CanvasState:
						if (fEvent.canvas != null)
						{
							fEvent.canvas.enabled = fEvent.canvasState;
                            // After switching the canvas, this also plays the event's MasterAudio
                            // group.
                            MasterAudio.PlaySound(fEvent.groupName);
						}
						break;	
					case Action.Preset:
						if (fEvent.guielement != null)
						{
							fEvent.guielement.UsePreset(fEvent.preset);
                            // After applying the preset, this also plays the event's MasterAudio
                            // group.
                            MasterAudio.PlaySound(fEvent.groupName);
						}
						break;
					case Action.LoadGameScene:
						AppController.Instance.LoadGameScene(fEvent.sceneToLoad, fEvent.transitionType);	
						break;
					case Action.GoToPanel:
						fEvent.gameMenu.GoToPanel(fEvent.panel);
						break;
				}
			}

            // In sequential mode every wait has already happened inside the loop, so only the
            // parallel case waits here.
            if (playAndWait)
			{
				if (!requestedFlow.playFlowSequentailly)
				{
                	yield return new WaitForSeconds(playAndWaitTime);
				}
			}
		
			yield return null;
        }
	}
}
