// Stand-in for Rewired's Player: reads actions by name. The host presses, holds and releases
// actions and sets axes between frames; GetButtonDown and GetButtonUp are true during the one
// frame that follows. While its maps are disabled the player reads nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public readonly string name;
        public readonly ControllerHelper controllers;

        private bool mapsEnabled = true;
        private readonly HashSet<string> heldActions = new HashSet<string>();
        private readonly Dictionary<string, int> downFrames = new Dictionary<string, int>();
        private readonly Dictionary<string, int> upFrames = new Dictionary<string, int>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        internal Player(string name)
        {
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public bool GetButton(string actionName)
        {
            return mapsEnabled && heldActions.Contains(actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            return mapsEnabled && IsThisFrame(downFrames, actionName);
        }

        public bool GetButtonUp(string actionName)
        {
            return mapsEnabled && IsThisFrame(upFrames, actionName);
        }

        public float GetAxis(string actionName)
        {
            float value;
            return mapsEnabled && axes.TryGetValue(actionName, out value) ? value : 0f;
        }

        private static bool IsThisFrame(Dictionary<string, int> frames, string actionName)
        {
            int frame;
            return frames.TryGetValue(actionName, out frame) && frame == Time.frameCount;
        }

        #region Host

        /// <summary>
        /// Host: presses the action and holds it until Release. Shows as Down during the next frame.
        /// </summary>
        public void Press(string actionName)
        {
            if (heldActions.Add(actionName))
                downFrames[actionName] = Time.frameCount + 1;
        }

        /// <summary>
        /// Host: releases a held action. Shows as Up during the next frame.
        /// </summary>
        public void Release(string actionName)
        {
            if (heldActions.Remove(actionName))
                upFrames[actionName] = Time.frameCount + 1;
        }

        /// <summary>
        /// Host: the axis keeps this value until set again.
        /// </summary>
        public void SetAxis(string actionName, float value)
        {
            axes[actionName] = value;
        }

        /// <summary>
        /// Host: drops every held action, pending Down/Up and axis value.
        /// </summary>
        public void ClearInput()
        {
            heldActions.Clear();
            downFrames.Clear();
            upFrames.Clear();
            axes.Clear();
        }

        #endregion

        public sealed class ControllerHelper
        {
            public readonly MapHelper maps;

            internal ControllerHelper(Player player)
            {
                maps = new MapHelper(player);
            }

            public sealed class MapHelper
            {
                private readonly Player player;

                internal MapHelper(Player player)
                {
                    this.player = player;
                }

                public void SetAllMapsEnabled(bool state)
                {
                    player.mapsEnabled = state;
                }
            }
        }
    }
}
