/*
 * The mutable state of one simulated point. Force is summed during a step and cleared by
 * Body.integrate.
 */
using Microsoft.Xna.Framework;

namespace JelloPhysics {
    public class PointMass {
        public float Mass { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public Vector2 Force { get; set; }
    }
}
