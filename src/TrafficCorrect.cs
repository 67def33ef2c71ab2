/*
 * Keeps a population of AI-driven cars around the player. Each tick, set by the config's interval,
 * first drops tracked driver/car pairs that are gone or too far away, then, while under the cap,
 * spawns two cars ahead and now and then one to each side. permutePosition picks each spawn point
 * from the player's speed, and addVehicleUnit creates a random model there, moves it onto a
 * street, adds a driver and records the pair in the shared vehicles list. All settings are read
 * once, in the constructor.
 */
using System;
using GTA;
using System.Collections.Generic;

namespace TrainerMenuScript
{
    public class TrafficCorrect : GTA.Script
    {
        GTA.Ped playerPed;
        GTA.Vehicle someVeh;
        GTA.Ped someDude;

        /// <summary>
        /// Each entry pairs a driver with their car; a pair is added only when both exist after
        /// creation, and matchOutOfRange alone decides when it leaves.
        /// </summary>
        List<KeyValuePair<GTA.Ped, GTA.Vehicle>> vehicles;
        /// <summary>
        /// A model is picked uniformly by rand.Next(0, Cars.Length), whose upper bound is
        /// exclusive, so every index is valid.
        /// </summary>
        string[] Cars = new string[] { "ADMIRAL", "AMBULANCE", "BANSHEE", "BENSON", "BLISTA", "BOBBER", "BOBCAT", "BOXVILLE", "BUCCANEER", "BURRITO", "BURRITO2", "BUS", "CABBY", "CABLECAR", "CAVALCADE", "CHAVOS", "COGNOSCENTI", "COMET", "COQUETTE", "DF8", "DILETTANTE", "DUKES", "E109", "EMPEROR", "EMPEROR2", "ESPERANTO", "FACTION", "FAGGIO", "FBI", "FELTZER", "FEROCI", "FEROCI2", "FIRETRUK", "FLATBED", "FORTUNE", "FUTO", "FXT", "HABANERO", "HAKUMAI", "HUNTLEY", "INFERNUS", "INGOT", "INTRUDER", "LANDSTALKER", "LOKUS", "MANANA", "MARBELLA", "MERIT", "MINIVAN", "MOONBEAM", "MRTASTY", "MULE", "NOOSE", "NRG900", "NSTOCKADE", "ORACLE", "PATRIOT", "PCJ", "PERENNIAL", "PERENNIAL2", "PEYOTE", "PINNACLE", "PMP600", "POLICE", "POLICE2", "POLPATRIOT", "PONY", "PREMIER", "PRES", "PRIMO", "PSTOCKADE", "RANCHER", "REBLA", "ROM", "ROMERO", "RUINER", "SABRE", "SABRE2", "SABREGT", "SCHAFTER", "SENTINEL", "SOLAIR", "SPEEDO", "STALION", "STEED", "STOCKADE", "STRATUM", "STRETCH", "SULTAN", "SULTANRS", "SUPERGT", "TAXI", "TAXI2", "TRASH", "TURISMO", "URANUS", "VIGERO", "VINCENT", "VIRGO", "WASHINGTON", "WILLARD" };

        bool debug = true;
        bool showBlip = true; //sets the blips on traffic spawn
        float VAR_SPAWNDISTANCE = 250;
        int VAR_CAP = 44;
        int VAR_ADDITIONAL = 3;
        float VAR_REMOVENEAR = 35; //cars below distance are deleted
        /// <summary>
        /// Not read from config; besides the removal radius it also caps the spawn distance at 275
        /// in permutePosition, so new cars land inside this radius.
        /// </summary>
        int VAR_REMOVEDIST = 285;

        GTA.SettingsFile conf;

        uint i = 0; //loop counter
        float velocity = 0; //player speed
        /// <summary>
        /// With a fixed seed, every run gets the same sequence of models and cruise speeds.
        /// </summary>
        Random rand = new Random(5932); //somehow default rand doesnt work

        public TrafficCorrect() //constructor
        {
            //loading config
            conf = SettingsFile.Open(Game.InstallFolder + "\\scripts\\traffic.cfg");
            // The second argument of each getter is its fallback; SHOW_BLIP falls back to false
            // even though the field starts as true.
            conf.Load();
            VAR_SPAWNDISTANCE = conf.GetValueFloat("DEFAULT_SPAWN_DISTANCE", 250);
            VAR_CAP = conf.GetValueInteger("MAX_CARS_SPAWNED", 44);
            VAR_ADDITIONAL = conf.GetValueInteger("ADDITIONAL_SPAWN_CYCLE", 3);
            VAR_REMOVENEAR = conf.GetValueFloat("REMOVE_CLOSE_CARS", 35);
            debug = conf.GetValueBool("SHOW_TEXT", true);
            showBlip = conf.GetValueBool("SHOW_BLIP", false);
            // Interval is in milliseconds, so the fallback of 1000 runs one spawn pass per second.
            Interval = conf.GetValueInteger("SPAWN_INTERVAL", 1000);

            vehicles = new List<KeyValuePair<GTA.Ped, GTA.Vehicle>>(); //init our empty vehicles buffer
            // Captured once; every later position and speed is read through this reference.
            playerPed = Player.Character;
            Tick += new EventHandler(traffic_Tick); //constructor done
        }

        private void traffic_Tick(object sender, EventArgs e)
        {
            Vector3 playerPos = playerPed.Position;
            // Pruning runs before the count check, so slots freed this tick can be refilled at
            // once.
            vehicles.RemoveAll(vu => matchOutOfRange(vu, playerPos));
            // With a cap of 44, spawning runs only while 42 or fewer pairs are tracked, and up to
            // four can be added per tick, so the count can reach 46.
            if (vehicles.Count < VAR_CAP - 1)
            {
                addVehicleUnit(permutePosition(playerPed.Position)); //front
                addVehicleUnit(permutePosition(playerPed.Position)); //front

                i++;
                // i only advances on ticks below the cap; with 3, side cars come every third of
                // those ticks, and with 0 never.
                if (VAR_ADDITIONAL != 0 && i % VAR_ADDITIONAL == 0) //right,left every x frame
                {
                    addVehicleUnit(permutePosition(playerPed.Position, 1)); //right
                    addVehicleUnit(permutePosition(playerPed.Position, 2)); //left
                }
            }
        }

        private void addVehicleUnit(Vector3 spawnPos)
        {
            try
            {
                someVeh = null;
                someDude = null;
                int nrand = rand.Next(0, Cars.Length);
                if (debug)
                    Game.DisplayText("Spawning..." + vehicles.Count + ", i = " + i + ", nrand = " + nrand + "/" + Cars.Length + "->" + Cars[nrand]);
                someVeh = World.CreateVehicle(Cars[nrand], spawnPos);
                if (someVeh.Exists())
                {
                    // This can move the car, so the distance check below uses the new position.
                    someVeh.PlaceOnNextStreetProperly();
                    if (showBlip)
                      someVeh.AttachBlip(); 
                     
                    // A car that ends up within VAR_REMOVENEAR of the player, 35 by default, is
                    // deleted and not tracked.
                    if (someVeh.Position.DistanceTo(playerPed.Position) < VAR_REMOVENEAR)
                    {
                        someVeh.Delete();
                        return;
                    }
                    try
                    {
                        // If seating a driver throws, the car is deleted so that no driverless car
                        // is left behind.
                        someDude = someVeh.CreatePedOnSeat(VehicleSeat.Driver);
                    }
                    catch (Exception)
                    {
                        someVeh.Delete();
                        return;
                    }
                    if (someDude.Exists() && someVeh.Exists())
                    {
                        // The cruise speed is 20 × (0.5 to 1.5), so 10 to 30; a draw of 0.25 gives
                        // 15.
                        someDude.Task.CruiseWithVehicle(someVeh, 20 * ((float)rand.NextDouble() + 0.5f), true);
                        someDude.Task.AlwaysKeepTask = false;
                        vehicles.Add(new KeyValuePair<GTA.Ped, GTA.Vehicle>(someDude, someVeh));
                    }
                    else
                    {
                        if (someDude.Exists())
                            someDude.NoLongerNeeded();
                        if (someVeh.Exists())
                            someVeh.Delete();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure is only printed, and the pair is not tracked.
                Game.Console.Print(e.Message);
            }
        }

        private Vector3 permutePosition(Vector3 playerPos, uint direction = 0)
        {
            Vector3 spawnPosition;
            float spawndist = VAR_SPAWNDISTANCE;
            // On foot, or with no car, the speed is 0.
            velocity = 0;
            if (playerPed.isInVehicle())
              if (playerPed.CurrentVehicle.Exists())
                velocity = playerPed.CurrentVehicle.Speed;

            // Above speed 25 the distance grows with speed: at 26 it is 260, at 30 it is 300,
            // which the next check cuts to 275.
            if (velocity > 25)
                spawndist = velocity * 10;
            
            if (spawndist >= VAR_REMOVEDIST)
                spawndist = VAR_REMOVEDIST - 10;

            switch (direction)
            {
                case 0:
                    spawnPosition = playerPed.GetOffsetPosition(new Vector3(0, spawndist, 0)); //front
                    break;
                case 1:
                    // Side cars start 120 to the side and half as far ahead; a spawndist of 250
                    // gives an offset of (±120, 125).
                    spawnPosition = playerPed.GetOffsetPosition(new Vector3(120, spawndist / 2, 0)); //right 
                    break;
                case 2:
                    spawnPosition = playerPed.GetOffsetPosition(new Vector3(-120, spawndist / 2, 0)); //left 
                    break;
                default:
                    spawnPosition = playerPed.GetOffsetPosition(new Vector3(0, spawndist, 0));
                    break;
            }
            return spawnPosition;
        }

        /// <summary>
        /// Returns true when the pair should leave the list. Cars beyond VAR_REMOVEDIST are deleted
        /// along with their driver, and cars within 30 are handed back to the game but stay
        /// tracked.
        /// </summary>
        private bool matchOutOfRange(KeyValuePair<GTA.Ped, GTA.Vehicle> vu, Vector3 playerPos)
        {
            if (vu.Key.Exists() && vu.Value.Exists())
            {
                //far away -> delete
                if (vu.Value.Position.DistanceTo(playerPos) > VAR_REMOVEDIST)
                {
                    try
                    {
                        if (vu.Value.Exists())
                            vu.Value.Delete();
                        if (vu.Key.Exists())
                            vu.Key.Delete();
                    }
                    catch (Exception)
                    {
                        //no? never mind then
                    }
                    // Any failure to delete is ignored, so a far pair leaves the list either way.
                    return true; //remove the reference from collection anyway
                }
                //up close -> no delete flag
                if (vu.Value.Position.DistanceTo(playerPos) < 30)
                {
                    // Pairs inside 30 still count against the cap until they vanish or drift
                    // beyond the removal distance.
                    vu.Value.NoLongerNeeded();
                    vu.Key.NoLongerNeeded();
                }
            }
            else
            {
                //somehow deleted?
                if (vu.Value.Exists())
                {
                    // If only one of the two entities is left, it is deleted and the entry is
                    // dropped.
                    vu.Value.Delete();
                    return true;
                }
                if (vu.Key.Exists())
                {
                    vu.Key.Delete();
                    return true;
                }
                // Neither exists, so the entry is just dropped.
                return true;
            }
            return false; //carry on
        }
    }
}
