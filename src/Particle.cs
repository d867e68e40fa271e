/*
 * Holds one particle's motion and appearance so the object can be reused. Initialize resets every
 * field and picks a random starting angle, Update steps velocity, position and rotation forward by
 * dt and adds dt to the elapsed time, and Active reports whether that time is still below the
 * lifetime.
 */
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
#region ParticleClass
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        private float lifetime;
        private float timeSinceStart;

        private float scale;
        private float rotation;
        private float rotationSpeed;

        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }

        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        public bool Active
        {
            // Goes false once TimeSinceStart reaches Lifetime, so a lifetime of zero or less is
            // inactive from the start.
            get { return TimeSinceStart < Lifetime; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0.0f;

            Rotation = HelperClass.RandomBetween(0, MathHelper.TwoPi);
        }
        public void Update(float dt)
        {
            // Velocity changes before position, so the move uses the new velocity: with
            // acceleration (0,-10), zero velocity and dt 0.5, velocity becomes (0,-5) and the
            // particle moves by (0,-2.5).
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;

            
            TimeSinceStart += dt;
        }
    }
#endregion
}
