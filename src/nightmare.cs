using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace A_Killers_Dream
{
    /// <summary>
    /// How a fast image is shown. Values past scale draw the image plainly.
    /// </summary>
    public enum display_style { blood, shake, flicker, move, move_scale, scale }

    /// <summary>
    /// One dream's state, made anew by Init_Phase.
    /// </summary>
    public class nightmare
    {
        public Vector2 Start, Finish, Fast, Symbol;

        // The counters are floats so the fades and the growth they drive change every frame.
        public float
            Slow_Counter,
            Slow_Counter_Max = 600,
            Fast_Counter, Fast_Counter_Max,
            Scale;

        public int
            Slow_Image, Fast_Image, Symbol_Image,
            Fast_Delay, Fast_Delay_Max;

        public bool Moved;
        public Texture2D[] Symbols;
        public display_style Display_Style;
    }
}
