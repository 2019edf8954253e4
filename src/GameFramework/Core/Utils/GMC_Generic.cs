/*
 * Supplies a game mode controller that passes every lifecycle and game-flow override straight to
 * GameModeController. The only addition is in LoadModeSpecificData, which reports ModeDataLoaded
 * immediately after the base load, so this mode has no data of its own to wait for. Update,
 * FixedUpdate and LateUpdate are empty.
 */
using UnityEngine;
using GameFramework.Core.Controllers;
using GameFramework.Core.Manifest;
using GameFramework.UI;
using GameFramework.Core.Utils;
using DarkTonic.MasterAudio;

namespace GameFramework.Core.Utils
{
	public class GMC_Generic : GameModeController
	{
        public GMC_Generic()
        {
            
        }

        public override void Awake()
		{
			base.Awake ();
		}

		public override void Start ()
		{
			base.Start ();
		}

		public override void OnEnable ()
		{
			base.OnEnable ();
		}

		public override void OnDisable()
		{
			base.OnDisable ();
		}

		private void Update () 
		{

		}

		void FixedUpdate()
		{

		}

		void LateUpdate()
		{

		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		public override void LoadModeSpecificData()
		{
			base.LoadModeSpecificData ();
			// Signals completion straight away, since nothing mode-specific is loaded here.
			ModeDataLoaded ();
					
		}

		public override void LoadingCompleted()
		{
			base.LoadingCompleted ();
		}

		public override void StartGame()
		{

			base.StartGame ();
		}

        public override void RegisterEvents()
		{
			base.RegisterEvents ();
		}

		public override void DeregisterEvents()
		{
			base.DeregisterEvents ();
		}

		public override void Clear()
		{
			base.Clear ();
		}

		public override void RestartGame()
		{
            base.RestartGame();
		}

		public override void EndEventCount(int eventcount)
		{
			base.EndEventCount (eventcount);
		}
	}
}
