using System;
using System.IO;
using System.Linq;
using GTA;
using Xunit;

namespace TrainerMenuScript.Tests
{
    public class TrafficTests
    {
        /// <summary>
        /// Positions are floats, so a match within 0.01 counts; on failure the message shows the
        /// actual X and Y.
        /// </summary>
        static void AssertAt(Vector3 expected, Vehicle vehicle)
        {
            Assert.True(vehicle.Position.DistanceTo(expected) < 0.01f, vehicle.Position.X + ", " + vehicle.Position.Y);
        }

        [Fact]
        public void SpawnsDrivenCarsAheadAndEveryThirdTickToTheSides()
        {
            TrafficCorrect script = Host.Load("SHOW_TEXT=false");
            Host.Player.Position = new Vector3(100, 200, 0);

            script.RaiseTick();
            Assert.Equal(2, World.Vehicles.Count);
            foreach (Vehicle car in World.Vehicles)
            {
                // Both cars of the pair share the spot 250 ahead of the player at (100, 200).
                AssertAt(new Vector3(100, 450, 0), car);
                Assert.True(car.Driver.Exists());
                Assert.Same(car, car.Driver.Task.CruiseVehicle);
                Assert.InRange(car.Driver.Task.CruiseSpeed, 10f, 30f);
            }

            script.RaiseTick();
            // Drivers are made by CreatePedOnSeat and never enter World.Vehicles, so only cars are
            // counted here.
            Assert.Equal(4, World.Vehicles.Count);
            script.RaiseTick();
            Assert.Equal(8, World.Vehicles.Count);
            // The third tick adds two pairs: one ahead at 4 and 5, and one at 6 and 7 placed 120
            // to each side and 125 ahead.
            AssertAt(new Vector3(220, 325, 0), World.Vehicles[6]);
            AssertAt(new Vector3(-20, 325, 0), World.Vehicles[7]);
        }

        [Fact]
        public void FastDrivingPushesSpawnsFurtherOut()
        {
            TrafficCorrect script = Host.Load("");
            Host.Player.CurrentVehicle = World.CreateVehicle("SULTAN", Host.Player.Position);
            Host.Player.CurrentVehicle.Speed = 27;

            script.RaiseTick();
            // At speed 27 the spawn is 270 ahead rather than the 250 used on foot.
            AssertAt(new Vector3(0, 270, 0), World.Vehicles[1]);
            // From the removal distance on, spawns come 10 inside it.
            Host.Player.CurrentVehicle.Speed = 30;
            script.RaiseTick();
            AssertAt(new Vector3(0, 275, 0), World.Vehicles[3]);
            // On foot, the last car's speed no longer counts.
            Host.Player.CurrentVehicle = null;
            script.RaiseTick();
            AssertAt(new Vector3(0, 250, 0), World.Vehicles[5]);
        }

        [Fact]
        public void NoCarIsAddedFromOneBelowTheCap()
        {
            TrafficCorrect script = Host.Load("MAX_CARS_SPAWNED=3");
            script.RaiseTick();
            script.RaiseTick();
            // The first tick leaves two cars, one below the cap of 3, and the second tick adds
            // none, not even a single car.
            Assert.Equal(2, World.Vehicles.Count);
        }

        [Fact]
        public void CarsLeftFarBehindAreDeletedWithTheirDrivers()
        {
            TrafficCorrect script = Host.Load("");
            script.RaiseTick();
            Vehicle[] spawned = World.Vehicles.ToArray();

            Host.Player.Position = new Vector3(0, -30, 0);
            // The cars sit at (0, 250), so here the distance is 280 and they stay; at -36 it is
            // 286 and they go, which puts the removal distance between the two.
            script.RaiseTick();
            Assert.All(spawned, car => Assert.True(car.Exists()));
            Host.Player.Position = new Vector3(0, -36, 0);
            script.RaiseTick();
            Assert.All(spawned, car => Assert.False(car.Exists() || car.Driver.Exists()));
        }

        [Fact]
        public void PairWithOneSideGoneIsDeleted()
        {
            TrafficCorrect script = Host.Load("ADDITIONAL_SPAWN_CYCLE=1");
            script.RaiseTick();
            // Vehicles 0 and 1 form a pair: losing the first's driver and the second car is enough
            // for the script to delete what is left of both, while vehicle 2 of the other pair
            // stays.
            World.Vehicles[0].Driver.Delete();
            World.Vehicles[1].Delete();

            script.RaiseTick();
            Assert.False(World.Vehicles[0].Exists() || World.Vehicles[1].Driver.Exists());
            Assert.True(World.Vehicles[2].Exists());
        }

        [Fact]
        public void CarsSpawnedTooCloseAreDeletedAndNotKept()
        {
            TrafficCorrect script = Host.Load("REMOVE_CLOSE_CARS=260\nMAX_CARS_SPAWNED=2");
            script.RaiseTick();
            script.RaiseTick();
            Assert.Equal(4, World.Vehicles.Count);
            // Spawns at 250 fall inside 260, so they are deleted before a driver is made; four
            // cars over two ticks show that deleted cars do not count toward the cap of 2.
            Assert.All(World.Vehicles, car => Assert.False(car.Exists() || car.Driver != null));
        }

        [Fact]
        public void TrackedCarsWithin30AreReleased()
        {
            TrafficCorrect script = Host.Load("");
            script.RaiseTick();
            // From (0, 219) the car at (0, 250) is 31 away and stays tracked; from (0, 221) it is
            // 29 away and is released with its driver but not deleted.
            Host.Player.Position = new Vector3(0, 219, 0);
            script.RaiseTick();
            Assert.False(World.Vehicles[0].Released);

            Host.Player.Position = new Vector3(0, 221, 0);
            script.RaiseTick();
            Assert.True(World.Vehicles[0].Released && World.Vehicles[0].Driver.Released);
            Assert.True(World.Vehicles[0].Exists());
        }

        // What the script shows on the screen while it runs.
        static string Screen(Action run)
        {
            // DisplayText writes to standard output, so swapping Console.Out captures the screen;
            // restoring it in finally keeps later tests from writing into this StringWriter if run
            // throws.
            TextWriter original = Console.Out;
            StringWriter screen = new StringWriter();
            Console.SetOut(screen);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(original);
            }
            return screen.ToString();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ShippedSettingsGiveTheDefaults(bool shipped)
        {
            // The shipped traffic.cfg and no file at all must behave the same: text shown, a 1000
            // ms interval and no blips.
            TrafficCorrect script = Host.Load(shipped ? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "traffic.cfg")) : null);
            Assert.Contains("Spawning...", Screen(script.RaiseTick));
            Assert.Equal(1000, script.Interval);
            Assert.All(World.Vehicles, car => Assert.False(car.HasBlip));
        }

        [Fact]
        public void ScriptFollowsItsSettings()
        {
            TrafficCorrect script = Host.Load("DEFAULT_SPAWN_DISTANCE=100\nSPAWN_INTERVAL=250\nSHOW_BLIP=true\nSHOW_TEXT=false\nADDITIONAL_SPAWN_CYCLE=1");
            // With SHOW_TEXT off nothing reaches the screen; the extra spawn cycle makes the first
            // tick create four cars, the first at the set distance of 100.
            Assert.Equal("", Screen(script.RaiseTick));
            Assert.Equal(250, script.Interval);
            Assert.Equal(4, World.Vehicles.Count);
            AssertAt(new Vector3(0, 100, 0), World.Vehicles[0]);
            Assert.All(World.Vehicles, car => Assert.True(car.HasBlip));
        }
    }
}
