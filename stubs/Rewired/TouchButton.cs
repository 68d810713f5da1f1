// Stand-in for Rewired's ComponentControls.TouchButton: an on-screen button that raises
// ButtonDownEvent when the host taps it while it is interactable, active and enabled.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rewired.ComponentControls
{
    public class TouchButton : MonoBehaviour
    {
        public Graphic targetGraphic;
        public bool interactable = true;
        public bool visible = true;

        public event Action ButtonDownEvent;

        public Image image
        {
            get { return targetGraphic as Image; }
        }

        /// <summary>
        /// Host: a tap on the button.
        /// </summary>
        public void Tap()
        {
            if (interactable && enabled && gameObject.activeInHierarchy && ButtonDownEvent != null)
                ButtonDownEvent();
        }
    }
}
