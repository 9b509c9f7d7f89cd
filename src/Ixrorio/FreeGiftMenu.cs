using UnityEngine;
using System;
using System.Collections;
using PathologicalGames;
using SmartLocalization;

namespace Ixrorio {

	public class FreeGiftMenu : ScreenController {
		public UIButton backButton;
		public SpinWheel spinWheel;
		public UILabel nextGiftLabel;
		public Transform currencyAnchor;					//	resources awarded are added to this transform's position
		public Transform showSpinWheelEffect;

		public override void Start() {
			screenName = "FreeGiftMenu";
			nextScreen = "MainMenu";
			base.Start();
			
			// Creates the effects pool once if it is missing, because rewards are spawned into it
			// below.
			if(!PoolManager.Pools.ContainsKey("effects")) PoolManager.Pools.Create("effects");
			// This handler is removed in OnDestroy, so a destroyed menu does not keep getting fade
			// events.
			EventManager.OnCompletedEndFade += OnCompletedEndFade;
			
			EventDelegate.Add(backButton.onClick,OnClose);
			nextGiftLabel.gameObject.SetActive(false);
			backButton.gameObject.SetActive(false);

			// wait for spin completion
			spinWheel.OnSpinEnd += OnSpinEnd;

			// start the fade
			EventManager.TriggerBeginStartFade("spotlight");

			nextGiftLabel.text = string.Empty;

			// note that we've now accessed the free gift menu
			// so start the timer counting down
			if(GameManager.Singleton != null) GameManager.Singleton.UpdateLastFreeGift();
		}

		public override void OnDestroy() {
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			base.OnDestroy();
		}
		
		private void OnClose() {
			// Colliders are turned off so no further clicks land during the closing fade.
			ActivateColliders(false);
			EventManager.TriggerBeginEndFade("spotlight");
		}
		
		private void OnCompletedEndFade() {
			// A short delay before switching screens after the end fade finishes.
			Invoke("SwitchScreen",0.1f);
		}
		
		private void OnSpinEnd(SpinWheelReward reward) {
			// A gift that fell due while this screen was open restarts the timer, as opening it does.
			if(GameManager.Singleton != null && GameManager.Singleton.NextFreeGift.CompareTo(DateTime.Now)<0) GameManager.Singleton.UpdateLastFreeGift();
			if(GameManager.Singleton != null) GameManager.Singleton.AwardFreeGift(reward.amount);
			AnimateWheelReward(reward, currencyAnchor);

			CancelInvoke("UpdateNextGiftTime");
			// Refreshes the countdown once per second. Cancelling first stops repeated spins from
			// stacking timers.
			InvokeRepeating("UpdateNextGiftTime",0f,1f);
		}
		
		private void UpdateNextGiftTime() {
			nextGiftLabel.gameObject.SetActive(true);
			
			if(GameManager.Singleton==null) return;
			
			// Once the next gift time has passed, spinning is allowed again and the back button
			// and countdown are hidden.
			if(GameManager.Singleton.NextFreeGift.CompareTo(DateTime.Now)<0) {
				spinWheel.EnableSpin(true);
				nextGiftLabel.gameObject.SetActive(false);
				backButton.gameObject.SetActive(false);
			} else {
				spinWheel.EnableSpin(false);
				backButton.gameObject.SetActive(true);
				TimeSpan ts = GameManager.Singleton.NextFreeGift - DateTime.Now;
				nextGiftLabel.gameObject.SetActive(true);
				if(LanguageManager.HasInstance) {
					string translate = LanguageManager.Instance.GetTextValue("NextGiftLabel");
					// The remaining TimeSpan is turned into a DateTime to format it as HH:mm:ss. A
					// wait of 24 hours or more wraps the hours.
					nextGiftLabel.text = string.Format(translate,new DateTime(ts.Ticks).ToString("HH:mm:ss"));
				}
			}
		}

	
		// animate these collected extras at a nice 'n groovy speed
		private IEnumerator AnimateTransform(Transform t,Transform target,GameObject collectEffectPrefab,int amount,float duration) {			
			Vector3 targetPos = target.position;
			Vector3 start = t.position;

			float timeElapsed = 0;			
			while(timeElapsed<duration) {
				yield return null; // screen may have been hidden by now - so keep looking in loop
				// Stops if the pooled object was turned off, for example when it is despawned or
				// the screen hides.
				if(!t.gameObject.activeSelf) yield break;
					
				timeElapsed += Time.deltaTime;
				t.position = Vector3.Lerp(start,targetPos,timeElapsed/duration);
			}

			t.gameObject.SetActive(false);

			// spawner effect
			if(collectEffectPrefab!=null) {
				Transform collectInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(collectEffectPrefab,target.position,Quaternion.identity);
				// The despawn is set for one second after spawning.
				PathologicalGames.PoolManager.Pools["effects"].Despawn(collectInstance,1f);
			}
		}
		
		private void AnimateWheelReward(SpinWheelReward reward,Transform target) {
			if(reward.collectedPrefab!=null) {
				Transform collectInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(reward.collectedPrefab,showSpinWheelEffect.transform.position,Quaternion.identity);
				// Despawned one second after its flight, so the flight is never cut short.
				PathologicalGames.PoolManager.Pools["effects"].Despawn(collectInstance,reward.collectDuration+1f);

				if(collectInstance!=null && reward.collectedEndPrefab!=null) {
					// The amount passed is always 0 and AnimateTransform does not use it.
					StartCoroutine(AnimateTransform(collectInstance,target,reward.collectedEndPrefab,0,reward.collectDuration));
				}
			}
		}
		

	}	// FreeGiftMenu
}
