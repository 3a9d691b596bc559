/*
 * Builds a polygon outline: begin starts a new vertex list, which addVertex needs before it can
 * append, and finish shifts every vertex so that their average lies at the origin.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics {
    public class ClosedShape {
        public List<Vector2> Vertices { get; private set; }

        public void begin() {
            Vertices = new List<Vector2>();
        }

        public void addVertex( Vector2 v ) {
            Vertices.Add( v );
        }

        // moves the vertices so that their average, the shape's local centre, is the origin
        public void finish() {
            Vector2 centre = Vector2.Zero;
            foreach ( Vector2 v in Vertices ) {
                centre += v;
            }
            // For example, the vertices (0,0), (2,0), (2,2) and (0,2) give a centre of (1,1).
            centre /= Vertices.Count;
            for ( int i = 0; i < Vertices.Count; i++ ) {
                Vertices[i] -= centre;
            }
        }
    }
}
