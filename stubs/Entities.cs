// Stand-in for the game's script hook: positions, peds and vehicles.
using System;

namespace GTA
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 other)
        {
            float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    // An entity exists until it is deleted.
    public class Entity
    {
        bool deleted;
        public Vector3 Position { get; set; }
        public bool Released { get; private set; } //handed back to the game

        public bool Exists()
        {
            return !deleted;
        }

        public void Delete()
        {
            deleted = true;
        }

        public void NoLongerNeeded()
        {
            Released = true;
        }
    }

    public class Ped : Entity
    {
        public Vehicle CurrentVehicle { get; set; }
        public PedTasks Task { get; } = new PedTasks();

        public bool isInVehicle()
        {
            return CurrentVehicle != null;
        }

        // Peds face +Y: X of the offset is to the right, Y ahead.
        public Vector3 GetOffsetPosition(Vector3 offset)
        {
            return new Vector3(Position.X + offset.X, Position.Y + offset.Y, Position.Z + offset.Z);
        }
    }

    public class PedTasks
    {
        public Vehicle CruiseVehicle { get; private set; }
        public float CruiseSpeed { get; private set; }
        public bool AlwaysKeepTask { get; set; }

        /// <summary>
        /// Unlike the game's task, which sets the ped driving, this stub only records the vehicle
        /// and speed; obeyTrafficLaws is ignored and the car never moves, so tests read
        /// CruiseVehicle and CruiseSpeed instead.
        /// </summary>
        public void CruiseWithVehicle(Vehicle vehicle, float speed, bool obeyTrafficLaws)
        {
            CruiseVehicle = vehicle;
            CruiseSpeed = speed;
        }
    }

    public enum VehicleSeat
    {
        Driver
    }

    public class Vehicle : Entity
    {
        public string Model { get; }
        public float Speed { get; set; }
        public bool HasBlip { get; private set; }
        public Ped Driver { get; private set; }

        public Vehicle(string model)
        {
            Model = model;
        }

        // The stand-in has no streets.
        public void PlaceOnNextStreetProperly()
        {
        }

        public void AttachBlip()
        {
            HasBlip = true;
        }

        public Ped CreatePedOnSeat(VehicleSeat seat)
        {
            Driver = new Ped { Position = Position, CurrentVehicle = this };
            return Driver;
        }
    }
}
