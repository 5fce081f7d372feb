/*
 * Draws one-pixel-thick line segments through a SpriteBatch by stretching and rotating a single
 * 1×1 texel. Init must run before the first DrawLine. The texel is filled white on the first draw,
 * and any exception during a draw turns the whole line system off for the rest of the run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AskMyAvatar
{
    public static class DebugLines
    {
        private static Texture2D _empty_texture;
        private static Boolean _set_data = false;
        private static Boolean mDebugLinesSystemEnabled = true;

        public static void Init(GraphicsDevice device)
        {
            _empty_texture = new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
        }

        public static void DrawLine(SpriteBatch batch, Color color, Vector2 point1, Vector2 point2)
        {
            DrawLine(batch, color, point1, point2, 0.0f);
        }

        public static void DrawLine(SpriteBatch batch, Color color, Vector2 point1, Vector2 point2, Single Layer)
        {
            if (mDebugLinesSystemEnabled)
            {
                try
                {
                    // The texel is filled once, on the first call, and _set_data guards against
                    // filling it again.
                    if (!_set_data)
                    {
                        _empty_texture.SetData(new Color[] { Color.White });
                        _set_data = true;
                    }

                    // For a line from (0,0) to (3,4), the angle is atan2(4,3) ≈ 0.927 radians and
                    // the length is 5. The texel is scaled to 5×1 and rotated about its top-left
                    // corner, which is placed at point1.
                    Single atan_val = (Single)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
                    Single length = (point2 - point1).Length();

                    batch.Draw(_empty_texture, point1, null, color, atan_val, Vector2.Zero, new Vector2(length, 1f), SpriteEffects.None, Layer);
                }
                catch
                {
                    // A missing Init call also ends up here, because SetData on a null texture
                    // throws. Every later DrawLine then draws nothing.
                    mDebugLinesSystemEnabled = false;
                }
            }
        }
    }
}
