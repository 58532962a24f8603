namespace A_Killers_Dream
{
    /// <summary>
    /// The showcase screen's scroll and zoom state.
    /// </summary>
    public class MovementState
    {
        public int Image, Width;
        public float Scale;
        public bool A_Pressed, B_Pressed, Is_Zoomed;

        // Duration_Max is the spacing of the covers and a multiple of both scroll speeds.
        public int
            Move_Duration, Move_Speed, Move_Amount,
            Duration_Max = 240,
            Speed_Dpad = 20,
            Speed_LS = 30;

        // A float, so Zoom_Timer / Zoom_Timer_Max grows one step a frame.
        public float Zoom_Timer, Zoom_Timer_Max = 20;
    }
}
