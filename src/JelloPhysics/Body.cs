/*
 * A deformable body made of point masses, one for each vertex of a base shape, placed at a
 * position, angle and scale. The constructor registers the body with the world. Each step the
 * world calls derivePositionAndAngle to refit the body's frame from its points, then the two force
 * hooks, then integrate, and finally collideWith against the other bodies. Point i always pairs
 * with base vertex i, so the refit and any shape matching depend on the two lists having the same
 * order and count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics {
    public class Body : IEnumerable<PointMass> {
        protected List<PointMass> mPointMasses = new List<PointMass>();
        protected ClosedShape mBaseShape;
        protected Vector2 mVelocity;
        Vector2 mScale;
        bool mKinematic;
        Vector2 mPosition;
        float mAngle;

        public object ObjectTag { get; set; }
        internal bool IsStatic { get; }

        public Body( World w, ClosedShape shape, float massPerPoint, Vector2 position, float angleInRadians, Vector2 scale, bool kinematic ) {
            mBaseShape = shape;
            mScale = scale;
            mKinematic = kinematic;
            mPosition = position;
            mAngle = angleInRadians;
            // Infinite mass per point marks a body as static, and World.update then skips it for
            // stepping and as a collider.
            IsStatic = float.IsPositiveInfinity( massPerPoint );
            foreach ( Vector2 v in shape.Vertices ) {
                mPointMasses.Add( new PointMass { Mass = massPerPoint, Position = globalVertex( v ) } );
            }
            // The body is added to the world before any derived constructor body runs.
            w.addBody( this );
        }

        // a base shape's vertex scaled, rotated and moved into the body's frame
        protected Vector2 globalVertex( Vector2 v ) {
            // Example: vertex (1,0), scale (2,2), angle π/2 and position (0,10) give (2,0), then
            // (0,2) after rotation, then (0,12).
            return mPosition + Vector2.Transform( v * mScale, Matrix.CreateRotationZ( mAngle ) );
        }

        // mean velocity; unless kinematic, centre and best-fit rotation too
        internal void derivePositionAndAngle() {
            Vector2 centre = Vector2.Zero;
            mVelocity = Vector2.Zero;
            foreach ( PointMass p in mPointMasses ) {
                centre += p.Position;
                mVelocity += p.Velocity;
            }
            mVelocity /= mPointMasses.Count;
            // A kinematic body keeps the position and angle it was given, and only its mean
            // velocity is refreshed.
            if ( mKinematic ) {
                return;
            }
            mPosition = centre / mPointMasses.Count;
            float dot = 0, cross = 0;
            for ( int i = 0; i < mPointMasses.Count; i++ ) {
                // r is base vertex i scaled without rotation, and q is point i measured from the
                // new centre.
                Vector2 r = mBaseShape.Vertices[i] * mScale, q = mPointMasses[i].Position - mPosition;
                dot += Vector2.Dot( r, q );
                cross += r.X * q.Y - r.Y * q.X;
            }
            // The summed dot and cross terms give the least-squares rotation. If every q is r
            // rotated by θ, then dot = Σ|r|²cosθ and cross = Σ|r|²sinθ, so Atan2 returns θ.
            mAngle = (float) Math.Atan2( cross, dot );
        }

        public virtual void accumulateExternalForces() { }

        public virtual void accumulateInternalForces() { }

        internal void integrate( float elapsed ) {
            foreach ( PointMass p in mPointMasses ) {
                // Semi-implicit Euler updates velocity first and then moves the point with the new
                // velocity. Force is cleared afterwards so that the next step accumulates from
                // zero.
                p.Velocity += p.Force / p.Mass * elapsed;
                p.Position += p.Velocity * elapsed;
                p.Force = Vector2.Zero;
            }
        }

        // puts each point inside other's polygon onto the nearest point of its outline
        internal void collideWith( Body other ) {
            List<PointMass> o = other.mPointMasses;
            foreach ( PointMass p in mPointMasses ) {
                Vector2 pos = p.Position, hit = pos, normal = Vector2.Zero;
                bool inside = false;
                float best = float.MaxValue;
                // j trails i, so each edge runs from o[j] to o[i], including the closing edge from
                // the last point back to the first.
                for ( int i = 0, j = o.Count - 1; i < o.Count; j = i++ ) {
                    Vector2 a = o[j].Position, e = o[i].Position - a;
                    // This is an even-odd ray cast toward +x. The straddle test means e.Y is never
                    // zero when the division runs.
                    if ( ( a.Y > pos.Y ) != ( a.Y + e.Y > pos.Y ) && pos.X < a.X + ( pos.Y - a.Y ) / e.Y * e.X ) {
                        inside = !inside;
                    }
                    // q is pos projected onto the edge, with the parameter clamped to [0,1] so it
                    // stays on the segment.
                    Vector2 q = a + e * MathHelper.Clamp( Vector2.Dot( pos - a, e ) / e.LengthSquared(), 0, 1 );
                    float d = Vector2.DistanceSquared( pos, q );
                    if ( d < best ) {
                        best = d;
                        hit = q;
                        // (e.Y, -e.X) is perpendicular to the edge. Which side it faces depends on
                        // the other body's winding, which is why it is flipped below.
                        normal = Vector2.Normalize( new Vector2( e.Y, -e.X ) );
                    }
                }
                if ( inside ) {
                    // After the flip, the normal points from the buried point toward the outline,
                    // out of the other body.
                    if ( Vector2.Dot( normal, hit - pos ) < 0 ) {
                        normal = -normal;
                    }
                    float vn = Vector2.Dot( p.Velocity, normal );
                    p.Position = hit;
                    // Tangential velocity keeps 99% of its value, an inward normal component is
                    // removed and an outward one is kept. Example: v = (1,-3) with normal (0,1)
                    // gives vn = -3 and a new velocity of (0.99, 0).
                    p.Velocity = ( p.Velocity - normal * vn ) * 0.99f + normal * Math.Max( vn, 0 );
                }
            }
        }

        public IEnumerator<PointMass> GetEnumerator() => mPointMasses.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
