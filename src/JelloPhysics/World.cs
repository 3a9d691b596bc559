/*
 * Holds the bodies and advances them one step at a time. Bodies join through the Body constructor
 * and leave through removeBody. Each update first steps every non-static body and then resolves
 * collisions.
 */
using System.Collections;
using System.Collections.Generic;

namespace JelloPhysics {
    public class World : IEnumerable<Body> {
        List<Body> mBodies = new List<Body>();

        internal void addBody( Body b ) {
            mBodies.Add( b );
        }

        public void removeBody( Body b ) {
            mBodies.Remove( b );
        }

        public void update( float elapsed ) {
            // The frame is derived before the force hooks run, so those hooks can use this step's
            // centre, angle and mean velocity.
            foreach ( Body b in mBodies ) {
                if ( !b.IsStatic ) {
                    b.derivePositionAndAngle();
                    b.accumulateExternalForces();
                    b.accumulateInternalForces();
                    b.integrate( elapsed );
                }
            }
            // Collisions run after all bodies have integrated and are checked in both orders for
            // each pair. A static body is never moved because it is skipped as a.
            foreach ( Body a in mBodies ) {
                foreach ( Body b in mBodies ) {
                    if ( !a.IsStatic && a != b ) {
                        a.collideWith( b );
                    }
                }
            }
        }

        public IEnumerator<Body> GetEnumerator() => mBodies.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
