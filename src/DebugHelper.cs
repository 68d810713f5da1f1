/*
 * Draws axis-aligned rectangles as four line segments, either as Scene-view debug lines or as
 * gizmos. Each overload fills one shared Rectangle from two opposite corners, then draws the edges
 * in the order top, right, bottom, left.
 */
using UnityEngine;

public static class DebugHelper
{
    /// <summary>
    /// One static instance is created eagerly and reused. The private constructor prevents any
    /// other instance.
    /// </summary>
    public class Rectangle
    {
        static Rectangle()
        {
            Instance = new Rectangle();
        }

        private Rectangle()
        {

        }

        public static Rectangle Instance
        { get; private set; }

        public Vector2 LeftTopCorner
        { get; set; }
        public Vector2 RightTopCorner
        { get; set; }
        public Vector2 RightBottomCorner
        { get; set; }
        public Vector2 LeftBottomCorner
        { get; set; }

        /// <summary>
        /// Overwrites the corners of this shared object and returns it, so the values hold only
        /// until the next call. start supplies the left and top coordinates and end the right and
        /// bottom ones, whatever their actual order.
        /// </summary>
        public Rectangle GetRectangleCoords(Vector2 start, Vector2 end)
        {
            LeftTopCorner = new Vector2(start.x, start.y);
            RightTopCorner = new Vector2(end.x, start.y);
            RightBottomCorner = new Vector2(end.x, end.y);
            LeftBottomCorner = new Vector2(start.x, end.y);

            return this;
        }
    }

    public static void DrawBox(Vector2 start, Vector2 end, Color color)
    {
        Rectangle rectangle = Rectangle.Instance.GetRectangleCoords(start, end);

        Debug.DrawLine(rectangle.LeftTopCorner, rectangle.RightTopCorner, color);
        Debug.DrawLine(rectangle.RightTopCorner, rectangle.RightBottomCorner, color);
        Debug.DrawLine(rectangle.RightBottomCorner, rectangle.LeftBottomCorner, color);
        Debug.DrawLine(rectangle.LeftBottomCorner, rectangle.LeftTopCorner, color);
    }

    /// <summary>
    /// The lines stay visible for duration seconds instead of a single frame.
    /// </summary>
    public static void DrawBox(Vector2 start, Vector2 end, Color color, float duration)
    {
        Rectangle rectangle = Rectangle.Instance.GetRectangleCoords(start, end);

        Debug.DrawLine(rectangle.LeftTopCorner, rectangle.RightTopCorner, color, duration);
        Debug.DrawLine(rectangle.RightTopCorner, rectangle.RightBottomCorner, color, duration);
        Debug.DrawLine(rectangle.RightBottomCorner, rectangle.LeftBottomCorner, color, duration);
        Debug.DrawLine(rectangle.LeftBottomCorner, rectangle.LeftTopCorner, color, duration);
    }

    public static void DrawBoxGizmo(Vector2 start, Vector2 end, Color color)
    {
        // The gizmo colour stays set after this method returns, so later gizmo drawing uses it
        // too.
        Gizmos.color = color;
        Rectangle rectangle = Rectangle.Instance.GetRectangleCoords(start, end);

        Gizmos.DrawLine(rectangle.LeftTopCorner, rectangle.RightTopCorner);
        Gizmos.DrawLine(rectangle.RightTopCorner, rectangle.RightBottomCorner);
        Gizmos.DrawLine(rectangle.RightBottomCorner, rectangle.LeftBottomCorner);
        Gizmos.DrawLine(rectangle.LeftBottomCorner, rectangle.LeftTopCorner);
    }

    public static void DrawBoxGizmo(Vector2 center, float width, float height, Color color)
    {
        Gizmos.color = color;
        // Converts the centre and size to corners: centre (0, 0) with width 4 and height 2 gives
        // start (-2, 1) and end (2, -1).
        Rectangle rectangle = Rectangle.Instance.GetRectangleCoords
            (new Vector2(center.x - width / 2.0f, center.y + height / 2.0f),
            new Vector2(center.x + width / 2.0f, center.y - height / 2.0f));

        Gizmos.DrawLine(rectangle.LeftTopCorner, rectangle.RightTopCorner);
        Gizmos.DrawLine(rectangle.RightTopCorner, rectangle.RightBottomCorner);
        Gizmos.DrawLine(rectangle.RightBottomCorner, rectangle.LeftBottomCorner);
        Gizmos.DrawLine(rectangle.LeftBottomCorner, rectangle.LeftTopCorner);
    }
}
