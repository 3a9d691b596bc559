using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics {
    public class PressureBody : Body {
        float mGasPressure;
        float mShapeSpringK;
        float mShapeSpringDamp;
        List<(int a, int b, float rest, float k, float damp)> mSprings = new();

        public PressureBody( World w, ClosedShape s, float massPerPoint, float gasPressure, float shapeSpringK, float shapeSpringDamp,
                             float edgeSpringK, float edgeSpringDamp, Vector2 pos, float angle, Vector2 scale, bool kinematic )
                : base( w, s, massPerPoint, pos, angle, scale, kinematic ) {
            mGasPressure = gasPressure;
            mShapeSpringK = shapeSpringK;
            mShapeSpringDamp = shapeSpringDamp;
            for ( int i = 0; i < mPointMasses.Count; i++ ) {
                addInternalSpring( i, ( i + 1 ) % mPointMasses.Count, edgeSpringK, edgeSpringDamp );
            }
        }

        public void addInternalSpring( int pointA, int pointB, float springK, float damping ) {
            float rest = Vector2.Distance( mPointMasses[pointA].Position, mPointMasses[pointB].Position );
            mSprings.Add( ( pointA, pointB, rest, springK, damping ) );
        }

        public override void accumulateInternalForces() {
            base.accumulateInternalForces();

            // damped springs along the edges and the internal ones
            foreach ( var s in mSprings ) {
                PointMass a = mPointMasses[s.a], b = mPointMasses[s.b];
                Vector2 d = b.Position - a.Position;
                float length = d.Length();
                if ( length == 0 ) {
                    continue;   // two points pushed onto the same point of another body's outline
                }
                d /= length;
                Vector2 f = d * ( ( length - s.rest ) * s.k + Vector2.Dot( b.Velocity - a.Velocity, d ) * s.damp );
                a.Force += f;
                b.Force -= f;
            }

            float area = 0;   // twice the polygon's signed area
            int n = mPointMasses.Count;
            for ( int i = 0; i < n; i++ ) {
                Vector2 a = mPointMasses[i].Position, b = mPointMasses[( i + 1 ) % n].Position;
                area += a.X * b.Y - b.X * a.Y;
            }
            for ( int i = 0; i < n; i++ ) {
                PointMass p = mPointMasses[i], q = mPointMasses[( i + 1 ) % n];
                // shape matching: toward the point's vertex of the base shape in the derived frame
                p.Force += ( globalVertex( mBaseShape.Vertices[i] ) - p.Position ) * mShapeSpringK - ( p.Velocity - mVelocity ) * mShapeSpringDamp;
                // gas pressure: the edge pushes its two points outward, edge length * pressure / area in all
                Vector2 e = q.Position - p.Position, f = new Vector2( e.Y, -e.X ) * ( mGasPressure / area );
                p.Force += f;
                q.Force += f;
            }
        }
    }
}
