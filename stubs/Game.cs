// Stand-in for the game's script hook: the game, its console and its world.
using System;
using System.Collections.Generic;
using System.IO;

namespace GTA
{
    public static class Game
    {
        // The folder the host program runs from; tests point it elsewhere.
        public static string InstallFolder { get; set; } = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        public static Player LocalPlayer { get; set; } = new Player();
        public static GameConsole Console { get; } = new GameConsole();

        // The screen is standard output.
        public static void DisplayText(string text)
        {
            System.Console.WriteLine(text);
        }
    }

    public class GameConsole
    {
        // The game's console is standard error.
        public void Print(string text)
        {
            System.Console.Error.WriteLine(text);
        }
    }

    public static class World
    {
        // Every vehicle created, deleted ones included.
        public static List<Vehicle> Vehicles { get; } = new List<Vehicle>();

        public static Vehicle CreateVehicle(string model, Vector3 position)
        {
            Vehicle vehicle = new Vehicle(model) { Position = position };
            Vehicles.Add(vehicle);
            return vehicle;
        }
    }
}
