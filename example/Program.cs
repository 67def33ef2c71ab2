using System;
using System.Linq;
using System.Threading;
using GTA;

namespace TrainerMenuScript
{
    // Plays the part of the game's script hook: loads the script and raises its Tick every Interval.
    class Program
    {
        static void Main()
        {
            Ped player = Game.LocalPlayer.Character;
            player.CurrentVehicle = World.CreateVehicle("SULTAN", player.Position); //the player's car
            player.CurrentVehicle.Speed = 27;
            TrafficCorrect script = new TrafficCorrect();

            for (int tick = 1; tick <= 30; tick++)
            {
                script.RaiseTick();
                Console.WriteLine("tick " + tick + ": " + World.Vehicles.Count(v => v.Exists()) + " vehicles, " + World.Vehicles.Count(v => !v.Exists()) + " deleted");
                Thread.Sleep(script.Interval);
                // The player drives ahead at the car's speed.
                float ahead = player.CurrentVehicle.Speed * script.Interval / 1000f;
                player.Position = player.GetOffsetPosition(new Vector3(0, ahead, 0));
                player.CurrentVehicle.Position = player.Position;
            }
        }
    }
}
