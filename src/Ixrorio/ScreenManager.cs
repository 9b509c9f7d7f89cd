/*
 * Keeps a static list of scene names used as a screen stack, shared by every caller because all
 * members are static. ReplaceScreen and ReplaceScreenBlocking clear the stack to a single name and
 * load that scene. PushScreen adds a name and loads the scene additively. SetScreen only records a
 * name. PopScreen removes the top name, destroys the given screen's object and raises OnPopScreen.
 * CurrentScreen reads the top name, or null on an empty stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrorio {

	public class ScreenManager : MonoBehaviour {

		private static List<string> screens = new List<string>();

		public delegate void PushScreenEvent(string screenName);
		public static event PushScreenEvent OnPushScreen;
		public delegate void PopScreenEvent(string screenName,string prevScreenName);
		public static event PopScreenEvent OnPopScreen;

		public static void TriggerPushScreen(string screenName) {
			if(OnPushScreen != null) OnPushScreen(screenName);
		}

		public static void TriggerPopScreen(string screenName,string prevScreenName) {
			if(OnPopScreen != null) OnPopScreen(screenName,prevScreenName);
		}

		/// <summary>
		/// A coroutine, so it does nothing until run with StartCoroutine. The started flag gates
		/// both scene events. The loop yields once per frame until the load finishes, and ends at
		/// once if no operation was returned.
		/// </summary>
		public static IEnumerator ReplaceScreen(string screenName,bool additive=false,bool started=true) {
			screens.Clear();
			screens.Add(screenName);

			if(started) EventManager.TriggerSceneLoad();

			// set priority lower for background loads
			Application.backgroundLoadingPriority = ThreadPriority.Low;

			// load the next level
			AsyncOperation asyncOp;
			if(additive) asyncOp = Application.LoadLevelAdditiveAsync(screenName);
			else asyncOp = Application.LoadLevelAsync(screenName);

			// our main loop
			while(asyncOp != null && !asyncOp.isDone) yield return null;

			if(started) EventManager.TriggerSceneLoadCompleted();
		}

		/// <summary>
		/// Loads synchronously and always raises both scene events around the load.
		/// </summary>
		public static void ReplaceScreenBlocking(string screenName,bool additive=false) {
			screens.Clear();
			screens.Add(screenName);

			EventManager.TriggerSceneLoad();
			if(additive) Application.LoadLevelAdditive(screenName);
			else Application.LoadLevel(screenName);
			EventManager.TriggerSceneLoadCompleted();
		}

		public static void PushScreen(string screenName)
		{
			screens.Add(screenName);
			Application.LoadLevelAdditiveAsync(screenName);
			TriggerPushScreen(screenName);
		}

		/// <summary>
		/// Records a name without loading a scene or raising an event, so CurrentScreen reports it
		/// from then on.
		/// </summary>
		public static void SetScreen(string screenName)
		{
			screens.Add(screenName);
		}

		public static void PopScreen(ScreenController screen)
		{
			// save screen names before pop
			string prevScreen = null;
			string thisScreen = screen.ScreenName;

			// remove this screen from the stack
			if (screens.Count > 0)
			{
				// The top entry is removed whatever screen was passed. On an empty stack nothing
				// is removed and prevScreen stays null. Listeners get the new top name first and
				// the removed screen's name second.
				screens.RemoveAt(screens.Count-1);

				// previous screen is the top of the stack
				if (screens.Count > 0)
					prevScreen = screens[screens.Count-1];
			}

			// destroy this screen out of existence
			Object.Destroy(screen.gameObject);

			// trigger events
			TriggerPopScreen(prevScreen,thisScreen);
		}

		public static string CurrentScreen
		{
			get { return (screens.Count > 0 ? screens[screens.Count-1] : null); }
		}
	}
}
