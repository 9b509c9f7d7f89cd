/*
 * Base for menu screens. Start subscribes to ScreenManager's push and pop events, so a screen
 * deactivates when another screen is pushed and reactivates when a pop names it. Subclasses set
 * screenName, and nextScreen for SwitchScreen, before calling base.Start. Deactivation hides the
 * whole object when hideOnDeactivate is set; otherwise it only disables colliders.
 */
using UnityEngine;

namespace Ixrorio
{
    public class ScreenController : MonoBehaviour
    {
        public bool hideOnDeactivate = false;
        public GameObject closeScreen;
        public bool escapeKeyClose = false;
        protected string screenName;
        protected string nextScreen;

        public string ScreenName
        {
            get { return screenName; }
        }

        // registers events, called by sub classes
        public virtual void Start()
        {
            ScreenManager.OnPushScreen += OnPushScreen;
            ScreenManager.OnPopScreen += OnPopScreen;

            if (screenName != null && AnalyticsManager.Singleton != null)
                AnalyticsManager.Singleton.LogScreen(screenName);
        }

        // called by sub classes
        protected virtual void Update()
        {
            if (escapeKeyClose && Input.GetButtonDown("Cancel"))
                CloseScreen();
        }

        public virtual void OnDestroy()
        {
            ScreenManager.OnPushScreen -= OnPushScreen;
            ScreenManager.OnPopScreen -= OnPopScreen;
        }

        // event callback
        protected virtual void OnPushScreen(string screenName)
        {
            // deactivate on other screens
            if (screenName != this.screenName)
                ActivateScreen(false);
        }

        // event callback
        protected virtual void OnPopScreen(string screenName, string prevScreenName)
        {
            // activate on this screen
            if (screenName == this.screenName)
                ActivateScreen(true);
        }
	
        // closescreen callback, pop this screen on stack
        protected void CloseScreen()
        {
            if (closeScreen != null)
            {
                // The closeScreen object shrinks to zero scale over 0.25 s, and the screen is
                // popped when the tween finishes.
                TweenScale ts = TweenScale.Begin(closeScreen, 0.25f, Vector3.zero);
                ts.method = UITweener.Method.EaseOut;
                ts.SetOnFinished(CloseImmediately);	
            }
            else
            {
                CloseImmediately();
            }
        }

        private void CloseImmediately()
        {
            ScreenManager.PopScreen(this);
        }

        protected virtual void ActivateScreen(bool activate)
        {
            // Hiding removes the screen from view; the collider path keeps it visible but stops it
            // responding to clicks.
            if (hideOnDeactivate)
                NGUITools.SetActive(gameObject, activate);
            else
                ActivateColliders(activate);
        }

        protected void ActivateColliders(bool activate)
        {	
            // Colliders on inactive children are not returned here, so they keep their current
            // state.
            Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
                colliders[i].enabled = activate;
        }

        protected void SwitchScreen()
        {
            StartCoroutine(ScreenManager.ReplaceScreen(nextScreen, false, true));
        }
    }
}
