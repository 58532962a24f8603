namespace A_Killers_Dream
{
    /// <summary>
    /// The intro's scenes in the order they play, then the ceiling screen.
    /// </summary>
    public enum scene { Intro1a, Intro1b, Intro1c, Intro2a, Intro2b, Intro3, Ceiling }
}
