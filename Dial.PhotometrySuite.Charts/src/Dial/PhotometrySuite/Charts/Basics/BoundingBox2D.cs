namespace Dial.PhotometrySuite.Charts.Basics
{
    /// <summary>
    /// Represents a bounding box with properties X, Y, Width, and Height.
    /// </summary>
    internal struct BoundingBox2D
    {
        /// <summary>
        /// Represents a Bounding Box object with X, Y, Width and Height values.
        /// </summary>
        public BoundingBox2D(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets the X-coordinate value.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y-coordinate of the point.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets the width of the object.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the height of the object.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Checks if this bounding box is colliding with another bounding box
        /// </summary>
        public bool IsCollidingWith(BoundingBox2D boundingBox2D)
        {
            // Edges that only touch count as a collision because the comparisons are inclusive; a
            // width or height of zero still collides.
            return X + Width >= boundingBox2D.X && X <= boundingBox2D.X + boundingBox2D.Width && Y + Height >= boundingBox2D.Y &&
                   Y <= boundingBox2D.Y + boundingBox2D.Height;
        }
    }
}
