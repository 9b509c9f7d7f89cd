/*
 * A static event hub: each game event is a delegate type plus a static event, and a matching
 * Trigger method invokes that event if any handler is attached. Publishers such as the pickups
 * call Trigger methods directly, and subscribers attach to the On events, so neither side needs a
 * reference to the other. The events are static, so handlers stay attached for the life of the app
 * domain until they are removed with -=. Subscribers should therefore unsubscribe when they are
 * disabled or destroyed.
 */
using UnityEngine;

namespace Ixrorio
{
	/// <summary>
	/// Has only static members and keeps no instance state, so creating an instance serves no
	/// purpose.
	/// </summary>
	public class EventManager
	{
		/// <summary>
		/// Each event has its own delegate type that fixes the handler signature. The event keyword
		/// lets other classes only add or remove handlers, which is why raising an event goes
		/// through the Trigger methods below.
		/// </summary>
		public delegate void SceneLoad();
		public static event SceneLoad OnSceneLoad;

		public delegate void SceneLoadCompleted();
		public static event SceneLoadCompleted OnSceneLoadCompleted;

		public delegate void GameStart();
		public static event GameStart OnGameStart;

		public delegate void PreGame();
		public static event PreGame OnPreGame;

		public delegate void GameOver();
		public static event GameOver OnGameOver;

		/// <summary>
		/// ent is the damaged entity and attacker is the source; both go to handlers unchanged,
		/// with no null checks.
		/// </summary>
		public delegate void EntDamaged(GameEnt ent, GameEnt attacker);
		public static event EntDamaged OnEntDamaged;

		/// <summary>
		/// Carries two ints, m and target, which pass straight through to handlers with no range
		/// checks.
		/// </summary>
		public delegate void Energy(int m, int target);
		public static event Energy OnEnergy;

		public delegate void KillStreak(int m);
		public static event KillStreak OnKillStreak;

		public delegate void Combo(int m);
		public static event Combo OnCombo;

		public delegate void ComboBonus();
		public static event ComboBonus OnComboBonus;

		public delegate void Score(int score);
		public static event Score OnScore;

		public delegate void Shake(float intensity, float decay);
		public static event Shake OnShake;

		public delegate void EnteredCinematic(float duration);
		public static event EnteredCinematic OnEnteredCinematic;

		/// <summary>
		/// TriggerScreenFlash supplies a duration of 0.25 when a caller omits it.
		/// </summary>
		public delegate void ScreenFlash(Color color, float duration);
		public static event ScreenFlash OnScreenFlash;

		public delegate void SharedReplay();
		public static event SharedReplay OnSharedReplay;

		public delegate void PlayerHealthChanged(int current, int max);
		public static event PlayerHealthChanged OnPlayerHealthChanged;

		public delegate void PlayerDeath();
		public static event PlayerDeath OnPlayerDeath;

		public delegate void PlayerKilled();
		public static event PlayerKilled OnPlayerKilled;

		public delegate void EntKilled(GameEnt e, GameEnt attacker);
		public static event EntKilled OnEntKilled;

		public delegate void WarpShipKilled(WarpShip ship, GameEnt attacker);
		public static event WarpShipKilled OnWarpShipKilled;

		public delegate void TargetChanged(GameEnt target);
		public static event TargetChanged OnTargetChanged;

		public delegate void Achievement(string description, int points);
		public static event Achievement OnAchievement;

		/// <summary>
		/// The parameter is written as PowerupPickup.PowerupType because, inside this class, the
		/// bare name PowerupType refers to this delegate, not to the enum.
		/// </summary>
		public delegate void PowerupType(PowerupPickup.PowerupType type);
		public static event PowerupType OnPowerupType;

		public delegate void Powerup(PowerupPickup pickup);
		public static event Powerup OnPowerup;

		/// <summary>
		/// The delegate is named EnergyCellPickup but the event is OnEnergyPickup; subscribers
		/// attach to the event name.
		/// </summary>
		public delegate void EnergyCellPickup(EnergyPickup pickup);
		public static event EnergyCellPickup OnEnergyPickup;

		public delegate void CoinsPickup(CoinPickup pickup);
		public static event CoinsPickup OnCoinsPickup;

		/// <summary>
		/// Same pattern: the delegate NewWeaponPickup backs the event OnWeaponPickup.
		/// </summary>
		public delegate void NewWeaponPickup(WeaponPickup pickup);
		public static event NewWeaponPickup OnWeaponPickup;

		public delegate void WeaponChanged(Weapon weapon, float duration);
		public static event WeaponChanged OnWeaponChanged;

		public delegate void HyperspaceTutorial();
		public static event HyperspaceTutorial OnHyperspaceTutorial;

		public delegate void SocialLogin(bool success);
		public static event SocialLogin OnSocialLogin;

		/// <summary>
		/// The begin fade events carry a name, but the completed fade events below carry none. A
		/// completion handler therefore cannot tell from its arguments which fade ended.
		/// </summary>
		public delegate void BeginStartFade(string name);
		public static event BeginStartFade OnBeginStartFade;

		public delegate void BeginEndFade(string name);
		public static event BeginEndFade OnBeginEndFade;

		public delegate void CompletedStartFade();
		public static event CompletedStartFade OnCompletedStartFade;

		public delegate void CompletedEndFade();
		public static event CompletedEndFade OnCompletedEndFade;

		public delegate void FormationMove(Formation formation);
		public static event FormationMove OnFormationMove;

		public delegate void FormationFollow(Formation formation);
		public static event FormationFollow OnFormationFollow;

		public delegate void ShipSelected();
		public static event ShipSelected OnShipSelected;

		/// <summary>
		/// Each trigger checks for null because an event with no handlers is null, and invoking it
		/// would throw NullReferenceException. Handlers run synchronously in the order they were
		/// added; if one throws, the later ones are skipped and the exception reaches the caller of
		/// the Trigger method.
		/// </summary>
		public static void TriggerSceneLoad()
		{
			if (EventManager.OnSceneLoad != null)
			{
				EventManager.OnSceneLoad();
			}
		}

		public static void TriggerSceneLoadCompleted()
		{
			if (EventManager.OnSceneLoadCompleted != null)
			{
				EventManager.OnSceneLoadCompleted();
			}
		}

		public static void TriggerGameStart()
		{
			if (EventManager.OnGameStart != null)
			{
				EventManager.OnGameStart();
			}
		}

		public static void TriggerPreGame()
		{
			if (EventManager.OnPreGame != null)
			{
				EventManager.OnPreGame();
			}
		}

		public static void TriggerGameOver()
		{
			if (EventManager.OnGameOver != null)
			{
				EventManager.OnGameOver();
			}
		}

		/// <summary>
		/// Argument order matters: the damaged entity comes first and the attacker second, matching
		/// the EntDamaged delegate.
		/// </summary>
		public static void TriggerEntDamaged(GameEnt ent, GameEnt attacker)
		{
			if (EventManager.OnEntDamaged != null)
			{
				EventManager.OnEntDamaged(ent, attacker);
			}
		}

		public static void TriggerEnergy(int m, int target)
		{
			if (EventManager.OnEnergy != null)
			{
				EventManager.OnEnergy(m, target);
			}
		}

		public static void TriggerKillStreak(int m)
		{
			if (EventManager.OnKillStreak != null)
			{
				EventManager.OnKillStreak(m);
			}
		}

		public static void TriggerCombo(int m)
		{
			if (EventManager.OnCombo != null)
			{
				EventManager.OnCombo(m);
			}
		}

		public static void TriggerComboBonus()
		{
			if (EventManager.OnComboBonus != null)
			{
				EventManager.OnComboBonus();
			}
		}

		public static void TriggerScore(int score)
		{
			if (EventManager.OnScore != null)
			{
				EventManager.OnScore(score);
			}
		}

		public static void TriggerShake(float intensity, float decay)
		{
			if (EventManager.OnShake != null)
			{
				EventManager.OnShake(intensity, decay);
			}
		}

		public static void TriggerEnteredCinematic(float duration)
		{
			if (EventManager.OnEnteredCinematic != null)
			{
				EventManager.OnEnteredCinematic(duration);
			}
		}

		/// <summary>
		/// A call such as TriggerScreenFlash(Color.white) invokes handlers with a duration of 0.25;
		/// a value passed by the caller overrides it.
		/// </summary>
		public static void TriggerScreenFlash(Color color, float duration = 0.25f)
		{
			if (EventManager.OnScreenFlash != null)
			{
				EventManager.OnScreenFlash(color, duration);
			}
		}

		public static void TriggerSharedReplay()
		{
			if (EventManager.OnSharedReplay != null)
			{
				EventManager.OnSharedReplay();
			}
		}

		public static void TriggerPlayerHealthChanged(int current, int max)
		{
			if (EventManager.OnPlayerHealthChanged != null)
			{
				EventManager.OnPlayerHealthChanged(current, max);
			}
		}

		public static void TriggerPlayerDeath()
		{
			if (EventManager.OnPlayerDeath != null)
			{
				EventManager.OnPlayerDeath();
			}
		}

		public static void TriggerPlayerKilled()
		{
			if (EventManager.OnPlayerKilled != null)
			{
				EventManager.OnPlayerKilled();
			}
		}

		public static void TriggerEntKilled(GameEnt e, GameEnt attacker)
		{
			if (EventManager.OnEntKilled != null)
			{
				EventManager.OnEntKilled(e, attacker);
			}
		}

		/// <summary>
		/// Raised separately from TriggerEntKilled; calling one trigger does not notify the
		/// handlers of the other event.
		/// </summary>
		public static void TriggerWarpShipKilled(WarpShip ship, GameEnt attacker)
		{
			if (EventManager.OnWarpShipKilled != null)
			{
				EventManager.OnWarpShipKilled(ship, attacker);
			}
		}

		public static void TriggerTargetChanged(GameEnt target)
		{
			if (EventManager.OnTargetChanged != null)
			{
				EventManager.OnTargetChanged(target);
			}
		}

		public static void TriggerAchievement(string description, int points)
		{
			if (EventManager.OnAchievement != null)
			{
				EventManager.OnAchievement(description, points);
			}
		}

		/// <summary>
		/// Carries only the PowerupPickup.PowerupType value. TriggerPowerup carries the pickup instance
		/// itself.
		/// </summary>
		public static void TriggerPowerupType(PowerupPickup.PowerupType type)
		{
			// Raising this does not raise OnPowerup; a caller that wants both must call both
			// triggers.
			if (EventManager.OnPowerupType != null)
			{
				EventManager.OnPowerupType(type);
			}
		}

		public static void TriggerPowerup(PowerupPickup pickup)
		{
			if (EventManager.OnPowerup != null)
			{
				EventManager.OnPowerup(pickup);
			}
		}

		/// <summary>
		/// EnergyPickup.Collect calls this before base.Collect, so handlers see the pickup still
		/// active, with Collected false, and can read its amount.
		/// </summary>
		public static void TriggerEnergyPickup(EnergyPickup pickup)
		{
			if (EventManager.OnEnergyPickup != null)
			{
				EventManager.OnEnergyPickup(pickup);
			}
		}

		/// <summary>
		/// CoinPickup.Collect calls this after showing its emote and before base.Collect, so the
		/// pickup is still active and uncollected when handlers run.
		/// </summary>
		public static void TriggerCoinsPickup(CoinPickup pickup)
		{
			if (EventManager.OnCoinsPickup != null)
			{
				EventManager.OnCoinsPickup(pickup);
			}
		}

		public static void TriggerWeaponPickup(WeaponPickup pickup)
		{
			if (EventManager.OnWeaponPickup != null)
			{
				EventManager.OnWeaponPickup(pickup);
			}
		}

		/// <summary>
		/// The weapon and duration are forwarded as given, with no check that duration is positive.
		/// </summary>
		public static void TriggerWeaponChanged(Weapon weapon, float duration)
		{
			if (EventManager.OnWeaponChanged != null)
			{
				EventManager.OnWeaponChanged(weapon, duration);
			}
		}

		public static void TriggerHyperspaceTutorial()
		{
			if (EventManager.OnHyperspaceTutorial != null)
			{
				EventManager.OnHyperspaceTutorial();
			}
		}

		public static void TriggerSocialLogin(bool success)
		{
			if (EventManager.OnSocialLogin != null)
			{
				EventManager.OnSocialLogin(success);
			}
		}

		public static void TriggerBeginStartFade(string name)
		{
			if (EventManager.OnBeginStartFade != null)
			{
				EventManager.OnBeginStartFade(name);
			}
		}

		public static void TriggerBeginEndFade(string name)
		{
			if (EventManager.OnBeginEndFade != null)
			{
				EventManager.OnBeginEndFade(name);
			}
		}

		/// <summary>
		/// Takes no arguments; see the note on BeginStartFade about telling fades apart.
		/// </summary>
		public static void TriggerCompletedStartFade()
		{
			if (EventManager.OnCompletedStartFade != null)
			{
				EventManager.OnCompletedStartFade();
			}
		}

		public static void TriggerCompletedEndFade()
		{
			if (EventManager.OnCompletedEndFade != null)
			{
				EventManager.OnCompletedEndFade();
			}
		}

		/// <summary>
		/// Handlers receive the Formation passed by the caller; TriggerFormationFollow has the same
		/// shape but raises a separate event.
		/// </summary>
		public static void TriggerFormationMove(Formation formation)
		{
			if (EventManager.OnFormationMove != null)
			{
				EventManager.OnFormationMove(formation);
			}
		}

		public static void TriggerFormationFollow(Formation formation)
		{
			if (EventManager.OnFormationFollow != null)
			{
				EventManager.OnFormationFollow(formation);
			}
		}

		/// <summary>
		/// A new event needs a delegate, a static event and a Trigger method that follows this same
		/// null-check pattern.
		/// </summary>
		public static void TriggerShipSelected()
		{
			if (EventManager.OnShipSelected != null)
			{
				EventManager.OnShipSelected();
			}
		}
	}
}
