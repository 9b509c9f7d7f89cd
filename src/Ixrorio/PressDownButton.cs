using UnityEngine;

namespace Ixrorio
{
    // a button class that sends events
    // when it is pressed for while, similar in behavior
    // to keypress
    public class PressDownButton : UIButton
    {
        /// <summary>
        /// Fires every frame, not once, while the button is held down.
        /// </summary>
        public delegate void ButtonDown();
        public event ButtonDown OnButtonDown;

        private bool isPressed = false;

        protected override void OnPress(bool pressed) 
        {
            base.OnPress(pressed);
            isPressed = pressed;
        }

        /// <summary>
        /// Frame-rate dependent: at 60 fps a one-second hold raises 60 events.
        /// </summary>
        public void Update()
        {
            if (isPressed && OnButtonDown != null)
                OnButtonDown.Invoke();
        }
    }
}
