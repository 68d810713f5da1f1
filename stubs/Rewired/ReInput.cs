// Stand-in for Rewired's ReInput: the players by name and the touch count. The host creates no
// configuration: a player comes into being the first time it is asked for by name.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static TouchInputHelper touch { get; } = new TouchInputHelper();

        /// <summary>
        /// A new game (Engine.Reset) starts with no input and every player's maps enabled.
        /// </summary>
        static ReInput()
        {
            Engine.Resetting += () =>
            {
                ClearInput();
                foreach (Player player in players.AllPlayers)
                    player.controllers.maps.SetAllMapsEnabled(true);
            };
        }

        /// <summary>
        /// Host: releases every action and axis of every player and lifts all touches.
        /// </summary>
        public static void ClearInput()
        {
            foreach (Player player in players.AllPlayers)
                player.ClearInput();
            touch.touchCount = 0;
        }

        public sealed class PlayerHelper
        {
            private readonly List<Player> allPlayers = new List<Player>();

            public IList<Player> AllPlayers
            {
                get { return allPlayers.AsReadOnly(); }
            }

            public Player GetPlayer(string name)
            {
                Player player = allPlayers.Find(p => p.name == name);
                if (player == null)
                {
                    player = new Player(name);
                    allPlayers.Add(player);
                }
                return player;
            }
        }

        public sealed class TouchInputHelper
        {
            /// <summary>
            /// Set by the host.
            /// </summary>
            public int touchCount { get; set; }
        }
    }
}
