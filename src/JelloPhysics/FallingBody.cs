/*
 * Adds gravity to a pressure body, so that dropped balloons fall.
 */
using Microsoft.Xna.Framework;

namespace JelloPhysics {
    class FallingBody : PressureBody {
        public FallingBody( World w, ClosedShape s, float massPerPoint, float gasPressure, float shapeSpringK, float shapeSpringDamp, float edgeSpringK,
                            float edgeSpringDamp, Vector2 pos, float angle, Vector2 scale )
                : base( w, s, massPerPoint, gasPressure, shapeSpringK, shapeSpringDamp, edgeSpringK, edgeSpringDamp, 
                        pos, angle, scale, false ) { }

        public override void accumulateExternalForces() {
            // The base forces, such as gas pressure, are applied first, and gravity is added on
            // top.
            base.accumulateExternalForces();

            for ( int i = 0; i < mPointMasses.Count; i++ ) {
                PointMass p = mPointMasses[i];
                // The force scales with each point's mass, so every point gets a downward
                // acceleration of 9.8.
                p.Force += new Vector2( 0, -9.8f * p.Mass );
            }
        }
    }
}
