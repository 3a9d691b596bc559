/*
 * Builds a static platform and balloon-shaped bodies, then steps the world at 1/120 s and checks
 * resting contact, area retention, falling once the floor is gone, unmoved static points, no
 * interpenetration, and growth from pressure alone.
 */
using System;
using System.Linq;
using JelloPhysics;
using Microsoft.Xna.Framework;
using Xunit;

public class BalloonTests {
    World world = new World();

    // level, as CreatePlatforms makes them; its top at y = 1
    Body platform() {
        ClosedShape s = new ClosedShape();
        s.begin();
        // The rectangle spans x from -10 to 10 and y from -1 to 1.
        s.addVertex( new Vector2( -10, -1 ) );
        s.addVertex( new Vector2( -10, +1 ) );
        s.addVertex( new Vector2( +10, +1 ) );
        s.addVertex( new Vector2( +10, -1 ) );
        s.finish();
        return new Body( world, s, float.PositiveInfinity, Vector2.Zero, 0, Vector2.One, false );
    }

    // as DropBalloon makes it
    static ClosedShape circle() {
        ClosedShape s = new ClosedShape();
        s.begin();
        for ( double angle = 0; angle < 2 * Math.PI; angle += Math.PI / 10 ) {
            // The vertices start at (0,1) with x growing as y falls, so the winding is clockwise.
            // The area and centre helpers assume 20 points.
            s.addVertex( new Vector2( (float) Math.Sin( angle ), (float) Math.Cos( angle ) ) );
        }
        s.finish();
        return s;
    }

    // as DropBalloon makes it, of radius 2
    FallingBody balloon( float x, float y ) {
        FallingBody b = new FallingBody( world, circle(), 1f, 40f, 100, 10f, 100f, 10f, new Vector2( x, y ), 0.5f, new Vector2( 2 ) );
        for ( int p = 0; p < 20; p++ ) {
            // Each point is tied to the point four ahead of it, which cross-braces the ring.
            b.addInternalSpring( p, ( p + 4 ) % 20, 400, 12 );
        }
        return b;
    }

    void run( int steps ) {
        for ( int i = 0; i < steps; i++ ) {
            world.update( 1f / 120 );
        }
    }

    static float area( Body b ) {
        var p = b.Select( m => m.Position ).ToList();
        // This is the shoelace sum, divided by -2 because clockwise winding makes it negative. A
        // unit 20-gon has area 10·sin 18° ≈ 3.09, and scale 2 makes it ≈ 12.36.
        return p.Select( ( a, i ) => a.X * p[( i + 1 ) % 20].Y - p[( i + 1 ) % 20].X * a.Y ).Sum() / -2;
    }

    static Vector2 centre( Body b ) {
        return b.Aggregate( Vector2.Zero, ( c, p ) => c + p.Position / 20 );
    }

    [Fact]
    public void droppedBalloonComesToRestOnPlatformAndKeepsItsArea() {
        platform();
        FallingBody b = balloon( 0, 10 );
        run( 600 );
        // The 0.95 bound allows slight sinking below the platform top at y = 1.
        Assert.All( b, p => Assert.True( p.Position.Y > 0.95f && p.Position.Y < 5 && p.Velocity.Length() < 0.1f ) );
        Assert.InRange( area( b ), 11.7f, 13 );   // 12.36 when made
    }

    [Fact]
    public void balloonFallsWhenItsPlatformIsRemoved() {
        Body floor = platform();
        FallingBody b = balloon( 0, 4 );
        run( 200 );
        world.removeBody( floor );
        Assert.DoesNotContain( floor, world );
        run( 120 );
        // 120 steps is one simulated second after the floor is removed.
        Assert.True( centre( b ).Y < 0 );
    }

    [Fact]
    public void updateNeverMovesStaticPoints() {
        Body floor = platform();
        var before = floor.Select( p => p.Position ).ToList();
        balloon( 10, 4 );
        run( 300 );
        // The balloon lands on the platform's edge at x = 10, yet the static corner points must
        // remain exactly where they were.
        Assert.Equal( before, floor.Select( p => p.Position ) );
    }

    [Fact]
    public void balloonDroppedOnAnotherNeverPassesIntoIt() {
        platform();
        FallingBody lower = balloon( 0, 4 ), upper = balloon( 0, 10 );
        for ( int i = 0; i < 100; i++ ) {
            run( 5 );
            // The threshold is one balloon radius, which allows the balloons to squash but not to
            // pass through each other.
            Assert.True( Vector2.Distance( centre( upper ), centre( lower ) ) > 2 );
        }
    }

    [Fact]
    public void gasPressurePushesEdgesOutward() {
        // Zero shape and edge spring constants leave gas pressure as the only internal force.
        PressureBody b = new PressureBody( world, circle(), 1, 40, 0, 0, 0, 0, Vector2.Zero, 0, Vector2.One, false );
        float start = area( b );
        run( 10 );
        Assert.True( area( b ) > start );
    }
}
