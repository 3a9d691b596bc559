/*
 * Runs a soft-body physics demo and draws it in WPF. Each rendered frame advances the shared World
 * several fixed steps, then copies every body's point masses into a WPF Polygon stored in the
 * body's ObjectTag. Platforms are built lazily once the layout has a size, and can be rebuilt
 * through MovePlatforms. DropBalloon adds pressurised bodies that fall under gravity. Bodies whose
 * points are all outside the visible area are removed from both the world and the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Xna.Framework;
using JelloPhysics;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;

namespace Demo {
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window {

        World world = new World();
        /// <summary>
        /// Holds the platform bodies so that CreatePlatforms can remove them from the world and the
        /// canvas before building new ones.
        /// </summary>
        List<Body> staticBodies = new List<Body>();
        Brush borderBrush = new SolidColorBrush( Colors.Black );
        Random rand = new Random();

        public Window1() {
            InitializeComponent();
            CompositionTarget.Rendering += new EventHandler( CompositionTarget_Rendering );
        }

        void CreatePlatforms() {
            // The drawn shape is found through ObjectTag, which the rendering handler sets on each
            // body's first frame.
            foreach ( Body b in staticBodies ) {
                world.removeBody( b );
                LayoutRoot.Children.Remove( b.ObjectTag as Shape );
            }
            staticBodies.Clear();

            // Spawn range in world units, taken from the layout height: a 500-pixel-high canvas
            // gives 50, so x falls in [-25, 25) and y in [-30, 7.5).
            double worldVisibleWidth = LayoutRoot.ActualHeight / 10;
            double halfWidth = worldVisibleWidth / 2;
            for ( int i = 0; i < 10; i++ ) {
                // Half-length between 3 and 13 world units, so each platform is a 2-unit-thick
                // rectangle of random length.
                float shapeSize = (float) ( 3 + rand.NextDouble() * 10 );
                ClosedShape s = new ClosedShape();
                s.begin();
                s.addVertex( new Vector2( -shapeSize, -1 ) );
                s.addVertex( new Vector2( -shapeSize, +1 ) );
                s.addVertex( new Vector2( +shapeSize, +1 ) );
                s.addVertex( new Vector2( +shapeSize, -1 ) );
                s.finish();

                // Infinite mass per point, a random position in the spawn range, and a tilt within
                // [-π/16, π/16) radians.
                Body b = new Body( world,
                                   s,
                                   float.PositiveInfinity,
                                   new Vector2( (float) ( rand.NextDouble() * worldVisibleWidth - halfWidth ),
                                                (float) ( rand.NextDouble() * worldVisibleWidth * 0.75 - halfWidth - 5 ) ),
                                   (float) ( rand.NextDouble() * Math.PI / 8 - Math.PI / 16 ),
                                   Vector2.One,
                                   false );
                staticBodies.Add( b );
            }
        }

        void DropBalloon( object sender, RoutedEventArgs e ) {
            ClosedShape s = new ClosedShape();
            s.begin();
            // Places vertices on a unit circle every π/10 radians; the body's scale argument sets
            // its final size.
            for ( double angle = 0; angle < 2 * Math.PI; angle += Math.PI / 10 ) {
                s.addVertex( new Vector2( (float) Math.Sin( angle ), (float) Math.Cos( angle ) ) );
            }
            s.finish();

            // Uses height/50 here, so a 500-pixel canvas gives a 10-unit range and balloons start
            // at x in [-5, 5) and y = 20.
            double worldVisibleWidth = LayoutRoot.ActualHeight / 50;
            float scale = (float) ( 1 + 2 * rand.NextDouble() );
            // By FallingBody's parameter names: mass 1 per point, gas pressure 40, shape and edge
            // springs 100 with damping 10, a random whole-degree angle, and a uniform scale from 1
            // to 3.
            FallingBody b = new FallingBody(world, s, 1f, 40f, 100, 10f, 100f, 10f, 
                                new Vector2((float)(rand.NextDouble() * worldVisibleWidth - worldVisibleWidth/2), 20f), 
                                MathHelper.ToRadians(rand.Next(360)),
                                new Vector2(scale));

            int numPoints = s.Vertices.Count;
            // Links each vertex to the one four places ahead, wrapping with the modulo: with 20
            // points, 18 links to 2 and 19 to 3.
            for ( int p = 0; p < numPoints; p++ ) {
                b.addInternalSpring( p, ( p + 4 ) % numPoints, 400, 12 );
            }
        }

        void MovePlatforms( object sender, RoutedEventArgs e ) {
            CreatePlatforms();
        }

        void CompositionTarget_Rendering( object sender, EventArgs e ) {
            double width = LayoutRoot.ActualWidth;
            double height = LayoutRoot.ActualHeight;

            // Skips frames until layout has produced a real size, because both the platform
            // placement and the pixel mapping depend on it.
            if ( width > 0 && height > 0 ) {
                if ( staticBodies.Count < 1 ) {
                    CreatePlatforms();
                }

                // run six physics steps of 1/120 s per rendered frame
                for ( int i = 0; i < 6; i++ ) {
                    // Six steps add up to 0.05 seconds of simulated time per rendered frame.
                    world.update( 1.0f / 120.0f );
                }

                List<Body> bodiesToRemove = new List<Body>();
                // use rendering frame rate for display
                foreach ( Body b in world ) {
                    Polygon polygon = b.ObjectTag as Polygon;
                    // Each body gets its polygon on the first frame it is drawn, with a random
                    // colour at alpha 50 out of 255.
                    if ( polygon == null ) {
                        polygon = new Polygon();
                        polygon.Fill = new SolidColorBrush( Color.FromArgb( 50, (byte) rand.Next( 0xff ), (byte) rand.Next( 0xff ), (byte) rand.Next( 0xff ) ) );
                        polygon.StrokeThickness = 4;
                        polygon.Stroke = borderBrush;
                        LayoutRoot.Children.Add( polygon );
                        b.ObjectTag = polygon;
                    }
                    PointCollection col = new PointCollection();
                    bool allOffscreen = true;
                    // The visible area is 50 world units high, centred on the origin, with y
                    // flipped: at height 500, point (2, 3) maps to (width/2 + 20, 220).
                    double pixelsPerWorldSize = height / 50;
                    foreach ( PointMass p in b ) {
                        double posX = width / 2 + p.Position.X * pixelsPerWorldSize;
                        double posY = height / 2 - p.Position.Y * pixelsPerWorldSize;

                        // if any part still onscreen, then not all offscreen
                        if ( posX >= 0 && posX < width && posY >= 0 && posY < height ) {
                            allOffscreen = false;
                        }

                        col.Add( new Point( posX, posY ) );
                    }
                    polygon.Points = col;

                    // if all offscreen, then add it to the bodies to remove later
                    if ( allOffscreen ) {
                        bodiesToRemove.Add( b );
                    }
                }

                // Bodies are removed only after the loop, so the world is not changed while it is
                // being enumerated.
                foreach ( Body b in bodiesToRemove ) {
                    world.removeBody( b );
                    LayoutRoot.Children.Remove( b.ObjectTag as Shape );
                }
            }
        }
    }
}
