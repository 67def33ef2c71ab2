using System.IO;
using GTA;
using Xunit;

// The stand-in's world is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrainerMenuScript.Tests
{
    // Does the hook's part: a fresh world and player, the settings file, then the script.
    static class Host
    {
        public static TrafficCorrect Load(string cfg)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            if (cfg != null)
            {
                Directory.CreateDirectory(Path.Combine(folder, "scripts"));
                File.WriteAllText(Path.Combine(folder, "scripts", "traffic.cfg"), cfg);
            }
            Game.InstallFolder = folder;
            Game.LocalPlayer = new Player();
            World.Vehicles.Clear();
            return new TrafficCorrect();
        }

        public static Ped Player
        {
            get { return Game.LocalPlayer.Character; }
        }
    }
}
