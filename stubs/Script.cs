// Stand-in for the game's script hook: a script, raised by the host on each tick.
using System;

namespace GTA
{
    public class Script
    {
        public int Interval { get; set; }
        public event EventHandler Tick;

        public Player Player
        {
            get { return Game.LocalPlayer; }
        }

        // The host's part: raises Tick once.
        public void RaiseTick()
        {
            if (Tick != null)
                Tick(this, EventArgs.Empty);
        }
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();
    }
}
